/*
 * Posts two level rewards through the static entry point and expects one change event per post,
 * the xp and credit summed in the saved player record, and the _002 level from the first post kept
 * after the later _001.
 */
using MIVATOR;
using UnityEngine;
using Xunit;
using static MIVATOR.StoryManagerCoreClasses;

namespace Game.Tests.Progression
{
    public class WalletTests : World
    {
        [Fact]
        public void LevelRewardsAddUpInTheSavedPlayerRecordAndEachIsAnnounced()
        {
            var wallet = new GameObject("Store").AddComponent<TransactionManager>();
            int changes = 0;
            wallet.onRewardsChange += () => changes++;

            TransactionManager.PostLevelEarnRewards(new Reward { xp = 60, credit = 30, xpLevel = IndexID._002 });
            TransactionManager.PostLevelEarnRewards(new Reward { xp = 20, credit = 10, xpLevel = IndexID._001 });

            Assert.Equal(2, changes);
            // The engine is reset before reading, so the record must come from what was saved to
            // prefs and not from live objects.
            EngineHost.Reset();
            var record = UserPrefs.LoadPlayerPrefs("PlayerPrefs").rewards;
            Assert.Equal(80, record.xp);
            Assert.Equal(40, record.credit);
            Assert.Equal(IndexID._002, record.xpLevel);
        }
    }
}
