// Stand-in for UnityEngine.Resources (Unity engine, not available here). There are no asset files: Load
// returns the object that the builder registered under that path (EngineHost.RegisterResource) built as an
// asset, once until the world is reset.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public static class Resources
    {
        internal static readonly Dictionary<string, Func<Object>> s_Builders = new Dictionary<string, Func<Object>>();
        private static readonly Dictionary<string, Object> s_Loaded = new Dictionary<string, Object>();

        public static Object Load(string path)
        {
            if (s_Loaded.TryGetValue(path, out var loaded) && loaded) return loaded;
            if (!s_Builders.TryGetValue(path, out var build)) return null;
            return s_Loaded[path] = EngineHost.BuildAsset(build);
        }

        public static T Load<T>(string path) where T : Object => Load(path) as T;

        internal static void Reset() => s_Loaded.Clear();
    }
}
