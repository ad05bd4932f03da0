namespace MIVATOR
{
    /// <summary>
    /// The wallet: credits and XP in the saved player record.
    /// </summary>
    public class TransactionManager : UnitySingleton<TransactionManager>
    {
        public delegate void OnRewardsChange();
        public event OnRewardsChange onRewardsChange;

        public static void PostLevelEarnRewards(StoryManagerCoreClasses.Reward earned)
        {
            PlayerPrefsCoreClasses.PlayerPrefs record = UserPrefs.LoadPlayerPrefs("PlayerPrefs");
            record.rewards.AddAward(earned);
            UserPrefs.Save("PlayerPrefs", record);
            if (Instance != null && Instance.onRewardsChange != null)
            {
                Instance.onRewardsChange();
            }
        }
    }
}
