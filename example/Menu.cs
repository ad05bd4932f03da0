using MIVATOR;
using UnityEngine;

namespace Example
{
    /// <summary>
    /// The menu scene "MainMenu" as Unity would load it: the story manager (unless one came along from an earlier scene)
    /// and the menus.
    /// </summary>
    public static class Menu
    {
        public const string Scene = "MainMenu";

        public static void Build()
        {
            if (StoryManager.Instance == null)
            {
                Object.Instantiate(Resources.Load("Components/StoryManager") as GameObject);
            }
            GamePrefabs.BuildMainMenus();
        }
    }
}
