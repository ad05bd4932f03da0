// Stand-in for UnityEngine.Object (Unity engine, not available here). A destroyed object compares equal to
// null and converts to false; Destroy takes effect at the end of the frame; Instantiate clones a GameObject
// hierarchy with the serialized field values of its components (see EngineHost.Clone).
using System;
using System.Linq;

namespace UnityEngine
{
    public enum HideFlags
    {
        None = 0,
        HideAndDontSave = 61
    }

    public class Object
    {
        private static int s_NextInstanceId;
        /// <summary>
        /// IDs here count up from 1 for every object; Unity gives objects created at run time
        /// negative IDs.
        /// </summary>
        private int m_InstanceId = ++s_NextInstanceId;
        private string m_Name = "";
        internal bool m_Destroyed;

        public virtual string name
        {
            get => m_Name;
            set => m_Name = value ?? "";
        }

        public HideFlags hideFlags { get; set; }

        public int GetInstanceID() => m_InstanceId;

        public static bool operator ==(Object x, Object y)
        {
            var xNull = x is null || x.m_Destroyed;
            var yNull = y is null || y.m_Destroyed;
            if (xNull || yNull) return xNull && yNull;
            return ReferenceEquals(x, y);
        }

        public static bool operator !=(Object x, Object y) => !(x == y);

        public static implicit operator bool(Object exists) => exists != null;

        public override bool Equals(object other) => other is Object o ? this == o : other is null && m_Destroyed;
        public override int GetHashCode() => m_InstanceId;
        public override string ToString() => $"{name} ({GetType().FullName})";

        public static void Destroy(Object obj) => Destroy(obj, 0f);
        public static void Destroy(Object obj, float t) => EngineHost.ScheduleDestroy(obj, t);
        public static void DontDestroyOnLoad(Object target) => EngineHost.KeepOnLoad(target);

        public static T Instantiate<T>(T original) where T : Object =>
            (T)EngineHost.Clone(original, null, false, null, null);

        public static T Instantiate<T>(T original, Transform parent) where T : Object =>
            (T)EngineHost.Clone(original, parent, false, null, null);

        public static T Instantiate<T>(T original, Transform parent, bool worldPositionStays) where T : Object =>
            (T)EngineHost.Clone(original, parent, worldPositionStays, null, null);

        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object =>
            (T)EngineHost.Clone(original, null, false, position, rotation);

        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation, Transform parent) where T : Object =>
            (T)EngineHost.Clone(original, parent, false, position, rotation);

        public static T FindObjectOfType<T>() where T : Object => FindObjectsOfType<T>().FirstOrDefault();

        public static T[] FindObjectsOfType<T>() where T : Object => EngineHost.FindLive<T>().ToArray();

        internal virtual Object CloneAsset()
        {
            var copy = (Object)MemberwiseClone();
            copy.m_InstanceId = ++s_NextInstanceId;
            copy.name = name + "(Clone)";
            return copy;
        }
    }
}
