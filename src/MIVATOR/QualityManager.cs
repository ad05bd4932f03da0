using UnityEngine;

namespace MIVATOR
{
    /// <summary>
    /// The graphics quality the player picked: 0 auto, 1 low, 2 high, which are also the project's quality levels.
    /// </summary>
    public static class QualityManager
    {
        public static void setQuality(int level)
        {
            UserPrefs.UserPrefsData data = UserPrefs.LoadData("UserPrefsData");
            data.quality = level;
            UserPrefs.Save("UserPrefsData", data);
            QualitySettings.SetQualityLevel(level);
        }
    }
}
