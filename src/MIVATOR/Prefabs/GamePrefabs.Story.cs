using System.Collections.Generic;

namespace MIVATOR
{
    public static partial class GamePrefabs
    {
        /// <summary>
        /// The StoryManager's level table and reward table.
        /// </summary>
        static void story(StoryManager storyManager)
        {
            storyManager.LevelData = new List<StoryManagerCoreClasses.LevelDataListItem>();
            storyManager.RewardTable = new List<StoryManagerCoreClasses.RewardData>();
        }
    }
}
