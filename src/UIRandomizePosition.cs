/// <summary>
/// Each time it is enabled, shifts the RectTransform's pivot by up to positionOffset on each axis
/// and rotates it by up to rotationOffset degrees around z. The shift is measured from the pivot
/// cached in Awake, so offsets never pile up, and with 0.1 and a pivot of (0.5, 0.5) the new pivot
/// lands between 0.4 and 0.6.
/// </summary>
public class UIRandomizePosition : UnityEngine.MonoBehaviour {
    UnityEngine.Vector2 startPosition;
    public float positionOffset = 0.1f;
    public float rotationOffset = 10f;


    void Awake(){
      startPosition = GetComponent<UnityEngine.RectTransform>().pivot;
    }

    public void OnEnable(){
      UnityEngine.RectTransform trs = GetComponent<UnityEngine.RectTransform>();

      float wRandom = UnityEngine.Random.Range(-1f, 1f) * positionOffset;
      float hRandom = UnityEngine.Random.Range(-1f, 1f) * positionOffset;
      float rot = UnityEngine.Random.Range(-1f, 1f) * rotationOffset;

      trs.pivot = new UnityEngine.Vector2(wRandom, hRandom) + startPosition;
      trs.localEulerAngles = new UnityEngine.Vector3(0,0,rot);
    }
}
