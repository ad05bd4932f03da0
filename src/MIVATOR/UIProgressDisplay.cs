/*
 * Each frame, reads the progress value from the path singleton, keeps the highest value seen so
 * far so the display never moves backward, and writes it to the attached Text as a whole percent.
 * Nothing updates while that singleton is missing.
 */
using UnityEngine;
using UnityEngine.UI;

namespace MIVATOR
{
    public class UIProgressDisplay : MonoBehaviour
    {
        private Text textObject;
        private string displayText;

        private int percent;        
        private int _seconds;
        private int _miliseconds;

        private float progress;
        private float progressCheck;

        // Use this for initialization
        void Start()
        {
            textObject = this.GetComponent<Text>();
        }

        // Update is called once per frame
        void Update()
        {
            if (PathComponent.Instance != null) {
                progressCheck = PathComponent.Instance.GetProgressParameter();
                if (progressCheck > progress)
                {
                    progress = progressCheck;
                }
                // The cast truncates rather than rounds: a progress of 0.456 shows as 45%, not
                // 46%.
                percent = (int)(progress * 100);
                displayText = $"{percent}%";
                textObject.text = displayText;
            }
        }
    }
}
