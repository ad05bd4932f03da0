using System.Collections.Generic;
using UnityEngine;

namespace MIVATOR
{
    /// <summary>
    /// The bike parts that the rider's customization slots spawn: the part of each type is the prefab under
    /// "Customization/&lt;type&gt;"; and the packages the customization panel lists, each a named group of items of
    /// their types (shipped: the stock and the chrome frame).
    /// </summary>
    public class CustomizationManager : UnitySingleton<CustomizationManager>
    {
        public enum CustomizationType
        {
            None,
            Frame
        }

        [System.Serializable]
        public class CustomizeItem
        {
            public string name;
            public CustomizationType customizationType;
        }

        [System.Serializable]
        public class CustomizeItemGroupSimple
        {
            public string name;
            public List<CustomizeItem> itemsList = new List<CustomizeItem>();
        }

        public List<CustomizeItemGroupSimple> packages = new List<CustomizeItemGroupSimple>
        {
            new CustomizeItemGroupSimple { name = "Stock", itemsList = { new CustomizeItem { name = "Stock frame", customizationType = CustomizationType.Frame } } },
            new CustomizeItemGroupSimple { name = "Chrome", itemsList = { new CustomizeItem { name = "Chrome frame", customizationType = CustomizationType.Frame } } }
        };

        public static GameObject GetCustomizationPrefab(CustomizationType type)
        {
            return Resources.Load("Customization/" + type) as GameObject;
        }
    }
}
