using System;
using System.IO;
using UnityEngine;

[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]

namespace Game.Tests
{
    /// <summary>Each test starts from an empty world with a persistentDataPath of its own.</summary>
    public abstract class World : IDisposable
    {
        protected readonly string DataPath = Path.Combine(Path.GetTempPath(), "game-tests", Guid.NewGuid().ToString("N"));

        protected World()
        {
            EngineHost.PersistentDataPath = DataPath;
            EngineHost.Reset();
        }

        public void Dispose()
        {
            EngineHost.Reset();
            Directory.Delete(DataPath, true);
        }
    }
}
