/*
 * Each frame, sorts the cards by world z from largest to smallest, turns each to face the camera
 * about the vertical axis only, and moves each parent to the end of its sibling list in that
 * order, so the smallest-z card is drawn last. Opacity rises with sort position: with four cards,
 * 0.25, 0.5, 0.75, 1.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

public class UI_TurnTableCardsRotation : MonoBehaviour {

    public GameObject cam;
    public GameObject[] imageCards;

    private Vector3 positionDiff;
    private float nearest;
    private float farthest;

	// Update is called once per frame
	void Update () {
        imageCards = imageCards.OrderByDescending(imageCard => imageCard.transform.position.z).ToArray();
        nearest = imageCards[0].transform.position.z;
        farthest = imageCards[imageCards.Length - 1].transform.position.z;
        for (int i = 0; i < imageCards.Length; i++)
        {
            positionDiff = cam.transform.position - imageCards[i].transform.position;
            // Keeping only the vertical difference makes the look target the camera's x and z at
            // the card's own height, so cards never tilt.
            positionDiff.x = positionDiff.z = 0;
            imageCards[i].transform.LookAt(cam.transform.position - positionDiff);
            // LookAt aims the card's forward axis at the camera; the half turn points the opposite
            // side at it instead.
            imageCards[i].transform.Rotate(0, 180, 0);
            imageCards[i].transform.parent.gameObject.transform.SetAsLastSibling();
            imageCards[i].transform.parent.gameObject.GetComponent<CanvasGroup>().alpha = ((float)i + 1) / imageCards.Length;
        }
    }
}
