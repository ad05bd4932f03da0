using UnityEngine;

namespace MIVATOR
{
    /// <summary>
    /// The bike parts that the rider's customization slots spawn: the part of each type is the prefab under
    /// "Customization/&lt;type&gt;".
    /// </summary>
    public class CustomizationManager : UnitySingleton<CustomizationManager>
    {
        public enum CustomizationType
        {
            None,
            Frame
        }

        public static GameObject GetCustomizationPrefab(CustomizationType type)
        {
            return Resources.Load("Customization/" + type) as GameObject;
        }
    }
}
