/*
 * Checks BinaryDataIO's save and load of SaveData records, both by name in .gameData files under
 * DataPath and as byte arrays. A saved GamePrefsData comes back with its values until it is
 * deleted. Truncated bytes and a record of another SaveData subclass load as null. A save that
 * fails returns an empty string and leaves the earlier file readable.
 */
using System.IO;
using MIVATOR;
using Xunit;

namespace Game.Tests
{
    public class BinaryDataIOTests : World
    {
        /// <summary>A record of a type that is not the game's own.</summary>
        [System.Serializable]
        private class ForeignData : SaveData { }

        /// <summary>A record holding a value that cannot be serialized.</summary>
        [System.Serializable]
        private class UnsaveableData : SaveData { public object value = new System.IO.MemoryStream(); }

        /// <summary>
        /// isDemoMode and uiVisibility differ from their defaults, so a load that returned a fresh
        /// record would fail the asserts.
        /// </summary>
        private static GamePrefs.GamePrefsData Prefs() =>
            new GamePrefs.GamePrefsData { isDemoMode = true, useEveryPlay = false, uiVisibility = 0.25f };

        [Fact]
        public void SavedPrefsLoadBackByNameUntilDeleted()
        {
            var path = BinaryDataIO.SaveData(Prefs(), "GamePrefsData");

            // The returned path is the name plus .gameData, directly under DataPath.
            Assert.Equal(Path.Combine(DataPath, "GamePrefsData.gameData"), path);
            Assert.True(BinaryDataIO.DoesDataExist("GamePrefsData"));
            var loaded = Assert.IsType<GamePrefs.GamePrefsData>(BinaryDataIO.LoadData("GamePrefsData"));
            Assert.True(loaded.isDemoMode);
            Assert.False(loaded.useEveryPlay);
            Assert.Equal(0.25f, loaded.uiVisibility);

            Assert.True(BinaryDataIO.DeleteSaveGame("GamePrefsData"));
            Assert.False(BinaryDataIO.DoesDataExist("GamePrefsData"));
            Assert.Null(BinaryDataIO.LoadData("GamePrefsData"));
        }

        [Fact]
        public void BytesRoundTripKeepsTheValues()
        {
            var bytes = BinaryDataIO.SaveDataToBytes(Prefs());

            var loaded = Assert.IsType<GamePrefs.GamePrefsData>(BinaryDataIO.LoadDataFromBytes(bytes));
            Assert.True(loaded.isDemoMode);
            Assert.Equal(0.25f, loaded.uiVisibility);
        }

        [Fact]
        public void DamagedDataLoadsAsNull()
        {
            var bytes = BinaryDataIO.SaveDataToBytes(Prefs());
            // Only the first half of a valid serialization is written, so the file exists but
            // cannot be read back.
            File.WriteAllBytes(Path.Combine(DataPath, "Broken.gameData"), bytes[..(bytes.Length / 2)]);

            Assert.Null(BinaryDataIO.LoadData("Broken"));
            Assert.Null(BinaryDataIO.LoadDataFromBytes(new byte[] { 1, 2, 3 }));
        }

        [Fact]
        public void ARecordOfAnotherTypeLoadsAsNull()
        {
            // ForeignData serializes without error, yet both the byte load and the file load
            // reject it as null.
            var bytes = BinaryDataIO.SaveDataToBytes(new ForeignData());
            File.WriteAllBytes(Path.Combine(DataPath, "Foreign.gameData"), bytes);

            Assert.Null(BinaryDataIO.LoadDataFromBytes(bytes));
            Assert.Null(BinaryDataIO.LoadData("Foreign"));
        }

        [Fact]
        public void AFailedSaveKeepsThePreviousOne()
        {
            BinaryDataIO.SaveData(Prefs(), "GamePrefsData");

            // The UnsaveableData save returns an empty string instead of a path, and the load
            // after it still finds the earlier prefs with uiVisibility 0.25.
            Assert.Equal(string.Empty, BinaryDataIO.SaveData(new UnsaveableData(), "GamePrefsData"));
            var loaded = Assert.IsType<GamePrefs.GamePrefsData>(BinaryDataIO.LoadData("GamePrefsData"));
            Assert.Equal(0.25f, loaded.uiVisibility);
        }
    }
}
