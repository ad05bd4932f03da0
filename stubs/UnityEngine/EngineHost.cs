// Stand-in for the Unity player loop (Unity engine, not available here). EngineHost is the one class that the
// host part (the example, the tests) calls: it points persistentDataPath at a folder, registers the builders of
// resources (prefabs) and scenes, advances frames and resets the world. Inside, it keeps the live objects, sends
// the lifecycle messages, runs coroutines and destroys objects at the end of the frame. As in the engine, an
// exception thrown by one script's message is logged and the loop goes on.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public static class EngineHost
    {
        public const float DefaultFrameTime = 1f / 60f;

        private static readonly List<GameObject> s_GameObjects = new List<GameObject>();
        private static readonly List<MonoBehaviour> s_Behaviours = new List<MonoBehaviour>();
        private static readonly List<Coroutine> s_Coroutines = new List<Coroutine>();
        private static readonly List<KeyValuePair<Object, double>> s_PendingDestroy = new List<KeyValuePair<Object, double>>();
        private static readonly Dictionary<(Type, string), MethodInfo> s_Messages = new Dictionary<(Type, string), MethodInfo>();
        private static readonly HashSet<(Collider, Collider)> s_Touching = new HashSet<(Collider, Collider)>();
        private static double s_Time, s_FixedTime, s_UnscaledTime;
        private static int s_Tick;

        internal static bool InFrame { get; private set; }
        internal static bool BuildingAsset { get; private set; }

        public static string PersistentDataPath
        {
            get => Application.persistentDataPath;
            set
            {
                Directory.CreateDirectory(value);
                Application.persistentDataPath = value;
            }
        }

        /// <summary>What Resources.Load(path) returns: the builder runs once per world, and what it builds is an
        /// asset that gets no messages until instantiated.</summary>
        public static void RegisterResource(string path, Func<Object> build) => Resources.s_Builders[path] = build;

        /// <summary>What SceneManager.LoadScene(name) builds after the old scene's objects are gone.</summary>
        public static void RegisterScene(string name, Action build)
        {
            SceneManager.s_Builders.RemoveAll(b => b.Key == name);
            SceneManager.s_Builders.Add(new KeyValuePair<string, Action>(name, build));
        }

        /// <summary>Attaches a StateMachineBehaviour to a state of the animator's controller: Animator.Play calls
        /// its OnStateExit and OnStateEnter as the state is left and entered. The first state attached is the
        /// default one, entered each time the Animator becomes active.</summary>
        public static void AttachStateBehaviour(Animator animator, string state, StateMachineBehaviour behaviour) =>
            animator.m_StateBehaviours.Add(new KeyValuePair<string, StateMachineBehaviour>(state, behaviour));

        /// <summary>One frame: Start for new behaviours, the fixed steps that fit, Update, coroutines,
        /// LateUpdate, end-of-frame coroutines, then the destroys and scene load asked for during the frame.</summary>
        public static void Step(float deltaTime = DefaultFrameTime)
        {
            InFrame = true;
            try
            {
                Time.frameCount++;
                s_UnscaledTime += deltaTime;
                Time.unscaledDeltaTime = deltaTime;
                Time.unscaledTime = (float)s_UnscaledTime;
                var scaledDelta = deltaTime * Time.timeScale;
                s_Time += scaledDelta;
                Time.deltaTime = scaledDelta;

                RunStarts();
                // Catch-up has no cap here. Unity clamps a frame's deltaTime, and with it the
                // fixed steps, to Time.maximumDeltaTime, but this loop runs every fixed step that
                // fits. With a fixedDeltaTime of 0.02, Step(1f) runs 50 steps and leaves
                // Time.deltaTime at 1.
                while (Time.fixedDeltaTime > 0f && s_FixedTime + Time.fixedDeltaTime <= s_Time + 1e-6)
                {
                    s_FixedTime += Time.fixedDeltaTime;
                    Time.fixedTime = Time.time = (float)s_FixedTime;
                    Time.deltaTime = Time.fixedDeltaTime;
                    Broadcast("FixedUpdate");
                    FireTriggers();
                    Resume(typeof(WaitForFixedUpdate));
                }
                Time.time = (float)s_Time;
                Time.deltaTime = scaledDelta;

                RunStarts();
                Broadcast("Update");
                Resume(null);
                Broadcast("LateUpdate");
                Resume(typeof(WaitForEndOfFrame));
                DestroyDue();
            }
            finally
            {
                InFrame = false;
            }
            SceneManager.LoadPending();
        }

        /// <summary>Steps frames of deltaTime until the given unscaled seconds have passed.</summary>
        public static void Run(float seconds, float deltaTime = DefaultFrameTime)
        {
            var end = s_UnscaledTime + seconds - 1e-6;
            while (s_UnscaledTime < end) Step(deltaTime);
        }

        /// <summary>Destroys every object (their OnDisable and OnDestroy run), and resets time, the scene, the
        /// loaded resources, the PlayerPrefs cache, the quality level, the count of sign-in requests, what the host
        /// or a test set in Input, Screen, Application.isEditor, Debug.isDebugBuild, Advertisement.testViewFinishes
        /// and Store.testPaymentsSucceed, and what the share and screen recording stand-ins recorded.
        /// The registered builders stay.</summary>
        public static void Reset()
        {
            InFrame = false;
            foreach (var go in s_GameObjects.Where(g => g.transform.parent == null).ToList())
                DestroyNow(go);
            s_GameObjects.Clear();
            s_Behaviours.Clear();
            s_Coroutines.Clear();
            s_PendingDestroy.Clear();
            s_Touching.Clear();
            s_Time = s_FixedTime = s_UnscaledTime = 0;
            Time.Reset();
            SceneManager.Reset();
            Resources.Reset();
            PlayerPrefs.Reset();
            Input.Reset();
            QualitySettings.Reset();
            Social.Reset();
            Purchasing.Store.testPaymentsSucceed = false;
            Application.isEditor = Debug.isDebugBuild = Advertisements.Advertisement.testViewFinishes = false;
            NativeShare.shared.Clear();
            Everyplay.Reset();
        }

        internal static Object BuildAsset(Func<Object> build)
        {
            var outer = BuildingAsset;
            BuildingAsset = true;
            try { return build(); }
            finally { BuildingAsset = outer; }
        }

        internal static IEnumerable<GameObject> SceneObjects() => s_GameObjects.Where(g => !g.m_Destroyed);

        internal static IEnumerable<T> FindLive<T>() where T : Object =>
            SceneObjects().Where(g => g.activeInHierarchy)
                .SelectMany(g => g.m_Components.Cast<Object>().Prepend(g))
                .Where(o => !o.m_Destroyed).OfType<T>();

        internal static void Register(GameObject go)
        {
            if (go.m_IsAsset) return;
            go.m_SceneHandle = SceneManager.ActiveHandle;
            s_GameObjects.Add(go);
        }

        internal static void KeepOnLoad(Object target)
        {
            var go = target as GameObject ?? (target as Component)?.gameObject;
            if (go != null) go.transform.root.gameObject.m_SceneHandle = SceneManager.DontDestroyOnLoadHandle;
        }

        internal static void DestroyScene(int handle)
        {
            foreach (var go in s_GameObjects.Where(g => g.transform.parent == null && g.m_SceneHandle == handle).ToList())
                DestroyNow(go);
        }

        #region Lifecycle

        internal static void OnComponentAdded(Component component)
        {
            if (!(component is MonoBehaviour behaviour) || component.gameObject.m_IsAsset) return;
            s_Behaviours.Add(behaviour);
            if (component.gameObject.activeInHierarchy) Wake(behaviour);
        }

        internal static void OnHierarchyActiveChanged(GameObject go, bool wasActive)
        {
            if (go.m_IsAsset || go.m_Destroyed) return;
            var isActive = go.activeInHierarchy;
            if (!wasActive && isActive) Activate(go);
            else if (wasActive && !isActive) Deactivate(go);
        }

        internal static void OnEnabledChanged(MonoBehaviour behaviour)
        {
            if (behaviour.gameObject.m_IsAsset || !behaviour.m_Awake || !behaviour.gameObject.activeInHierarchy) return;
            if (behaviour.enabled) Enable(behaviour);
            else Disable(behaviour);
        }

        private static void Wake(MonoBehaviour behaviour)
        {
            if (!behaviour.m_Awake)
            {
                behaviour.m_Awake = true;
                Send(behaviour, "Awake");
            }
            Enable(behaviour);
        }

        /// <summary>OnEnable once, for an enabled behaviour of an active object.</summary>
        private static void Enable(MonoBehaviour behaviour)
        {
            if (!behaviour.enabled || behaviour.m_OnEnableCalled || behaviour.m_Destroyed || !behaviour.gameObject.activeInHierarchy) return;
            behaviour.m_OnEnableCalled = true;
            Send(behaviour, "OnEnable");
        }

        /// <summary>OnDisable once, for a behaviour whose OnEnable ran.</summary>
        private static void Disable(MonoBehaviour behaviour)
        {
            if (!behaviour.m_OnEnableCalled) return;
            behaviour.m_OnEnableCalled = false;
            Send(behaviour, "OnDisable");
        }

        private static void Activate(GameObject go)
        {
            foreach (var behaviour in go.m_Components.OfType<MonoBehaviour>().ToList())
                if (!behaviour.m_Destroyed && go.activeInHierarchy) Wake(behaviour);
            foreach (var animator in go.m_Components.OfType<Animator>().ToList())
                if (go.activeInHierarchy) animator.EnterDefaultState();
            foreach (var child in go.transform.m_Children.ToList())
                if (child.gameObject.m_ActiveSelf) Activate(child.gameObject);
        }

        private static void Deactivate(GameObject go)
        {
            foreach (var behaviour in go.m_Components.OfType<MonoBehaviour>().ToList())
            {
                StopCoroutines(c => c.m_Owner == behaviour);
                Disable(behaviour);
            }
            foreach (var child in go.transform.m_Children.ToList())
                if (child.gameObject.m_ActiveSelf) Deactivate(child.gameObject);
        }

        private static void RunStarts()
        {
            foreach (var behaviour in s_Behaviours.ToList())
            {
                if (behaviour.m_Started || !behaviour.m_OnEnableCalled || behaviour.m_Destroyed) continue;
                behaviour.m_Started = true;
                Send(behaviour, "Start");
            }
        }

        private static void Broadcast(string message)
        {
            foreach (var behaviour in s_Behaviours.ToList())
                if (behaviour.m_Started && behaviour.m_OnEnableCalled && !behaviour.m_Destroyed)
                    Send(behaviour, message);
        }

        /// <summary>Calls the message method that the behaviour's class (or the nearest base class) declares, at
        /// any access level; a returned IEnumerator (an IEnumerator Start) runs as a coroutine.</summary>
        internal static void Send(MonoBehaviour behaviour, string message, params object[] args)
        {
            var type = behaviour.GetType();
            if (!s_Messages.TryGetValue((type, message), out var method))
            {
                for (var t = type; method == null && t != typeof(MonoBehaviour) && t != null; t = t.BaseType)
                    method = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                        .FirstOrDefault(m => m.Name == message && m.GetParameters().Length == args.Length);
                s_Messages[(type, message)] = method;
            }
            if (method == null) return;
            try
            {
                if (method.Invoke(behaviour, args) is IEnumerator routine) StartCoroutine(behaviour, routine);
            }
            catch (TargetInvocationException e)
            {
                Debug.LogException(e.InnerException);
            }
        }

        /// <summary>OnTriggerEnter, then OnTriggerStay each step, then OnTriggerExit once they part (or one is
        /// disabled, deactivated or destroyed), to both objects of each pair of enabled colliders on active objects
        /// whose world bounds overlap, where one is a trigger and one has a Rigidbody that the other does not share.
        /// Disabled behaviours get them too.</summary>
        private static void FireTriggers()
        {
            var colliders = FindLive<Collider>().Where(c => c.enabled).ToList();
            var touching = new HashSet<(Collider, Collider)>();
            for (var i = 0; i < colliders.Count; i++)
                for (var j = i + 1; j < colliders.Count; j++)
                {
                    Collider a = colliders[i], b = colliders[j];
                    // Overlap is judged on world bounding boxes, not on the collider shapes as
                    // Unity's physics does. Colliders whose boxes meet but whose shapes do not
                    // still trigger here.
                    if ((a.isTrigger || b.isTrigger) && a.Body != b.Body && Physics.Overlap(a.WorldBounds, b.WorldBounds))
                        touching.Add((a, b));
                }
            foreach (var pair in s_Touching.Where(p => !touching.Contains(p)).ToList())
                SendTrigger(pair, "OnTriggerExit");
            foreach (var pair in touching)
                SendTrigger(pair, s_Touching.Contains(pair) ? "OnTriggerStay" : "OnTriggerEnter");
            s_Touching.Clear();
            s_Touching.UnionWith(touching);
        }

        private static void SendTrigger((Collider, Collider) pair, string message)
        {
            foreach (var (self, other) in new[] { pair, (pair.Item2, pair.Item1) })
                if (self.gameObject.activeInHierarchy)
                    foreach (var behaviour in self.gameObject.m_Components.OfType<MonoBehaviour>().ToList())
                        if (behaviour.m_Awake && !behaviour.m_Destroyed) Send(behaviour, message, other);
        }

        #endregion

        #region Coroutines

        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
        {
            var coroutine = new Coroutine(owner, routine);
            s_Coroutines.Add(coroutine);
            Advance(coroutine);
            return coroutine;
        }

        internal static void StopCoroutines(Predicate<Coroutine> match)
        {
            foreach (var coroutine in s_Coroutines.Where(c => match(c)).ToList())
            {
                coroutine.m_Done = true;
                s_Coroutines.Remove(coroutine);
            }
        }

        private static void Advance(Coroutine coroutine)
        {
            while (!coroutine.m_Done)
            {
                bool more;
                try
                {
                    more = coroutine.m_Routine.MoveNext();
                }
                catch (Exception e)
                {
                    Debug.LogException(e);
                    more = false;
                }
                if (coroutine.m_Done) return;
                if (!more)
                {
                    Finish(coroutine);
                    return;
                }

                var wait = coroutine.m_Routine.Current;
                if (wait is IEnumerator nested && !(wait is CustomYieldInstruction))
                    wait = StartCoroutine(coroutine.m_Owner, nested);
                if (wait is Coroutine other)
                {
                    if (other.m_Done) continue;
                    other.m_Waiters.Add(coroutine);
                }
                if (wait is WaitForSeconds seconds) coroutine.m_ResumeAt = s_Time + seconds.m_Seconds;
                coroutine.m_Wait = wait;
                coroutine.m_Frame = Time.frameCount;
                coroutine.m_Tick = s_Tick;
                return;
            }
        }

        private static void Finish(Coroutine coroutine)
        {
            coroutine.m_Done = true;
            s_Coroutines.Remove(coroutine);
            foreach (var waiter in coroutine.m_Waiters)
                if (!waiter.m_Done) Advance(waiter);
        }

        /// <summary>Resumes the routines that yielded before this phase began and whose wait is over:
        /// phase null is the one after Update (null, WaitForSeconds, CustomYieldInstruction and other values).</summary>
        private static void Resume(Type phase)
        {
            var tick = ++s_Tick;
            foreach (var coroutine in s_Coroutines.ToList())
            {
                if (coroutine.m_Done || coroutine.m_Tick >= tick || coroutine.m_Wait is Coroutine) continue;
                var wait = coroutine.m_Wait;
                bool due;
                if (phase != null) due = wait != null && wait.GetType() == phase;
                else if (wait is WaitForFixedUpdate || wait is WaitForEndOfFrame) due = false;
                else if (coroutine.m_Frame >= Time.frameCount) due = false;
                else if (wait is WaitForSeconds) due = s_Time >= coroutine.m_ResumeAt - 1e-6;
                else if (wait is CustomYieldInstruction custom) due = !custom.keepWaiting;
                else due = true;
                if (due) Advance(coroutine);
            }
        }

        #endregion

        #region Destroy

        /// <summary>Destroy takes effect at the end of the frame in which the delay runs out (the next frame
        /// when called between frames).</summary>
        internal static void ScheduleDestroy(Object obj, float delay)
        {
            if (obj is null) return;
            s_PendingDestroy.Add(new KeyValuePair<Object, double>(obj, s_Time + delay));
        }

        private static void DestroyDue()
        {
            foreach (var pending in s_PendingDestroy.Where(p => p.Value <= s_Time + 1e-6).ToList())
            {
                s_PendingDestroy.Remove(pending);
                DestroyNow(pending.Key);
            }
        }

        internal static void DestroyNow(Object obj)
        {
            if (obj is null || obj.m_Destroyed) return;
            s_PendingDestroy.RemoveAll(p => ReferenceEquals(p.Key, obj));
            switch (obj)
            {
                case GameObject go:
                    if (go.activeInHierarchy && !go.m_IsAsset) Deactivate(go);
                    foreach (var child in go.transform.m_Children.ToList())
                        DestroyNow(child.gameObject);
                    foreach (var component in go.m_Components.ToList())
                        DestroyComponent(component);
                    go.m_Destroyed = true;
                    go.transform.SetParent(null, false);
                    s_GameObjects.Remove(go);
                    break;
                case Transform transform:
                    Debug.LogError($"Can't destroy Transform component of '{transform.name}'.");
                    break;
                case Component component:
                    DestroyComponent(component);
                    break;
                default:
                    obj.m_Destroyed = true;
                    break;
            }
        }

        private static void DestroyComponent(Component component)
        {
            if (component.m_Destroyed) return;
            if (component is MonoBehaviour behaviour)
            {
                StopCoroutines(c => c.m_Owner == behaviour);
                Disable(behaviour);
                if (behaviour.m_Awake) Send(behaviour, "OnDestroy");
                s_Behaviours.Remove(behaviour);
            }
            if (!(component is Transform)) component.gameObject.m_Components.Remove(component);
            component.m_Destroyed = true;
        }

        #endregion

        #region Instantiate

        /// <summary>Clones a GameObject hierarchy (or a component's object, returning the matching component):
        /// serialized fields (public or [SerializeField]) are copied, serializable classes, arrays and lists by
        /// value, and references into the cloned hierarchy point at the clones. The clone wakes once placed.
        /// Other objects (textures, materials) are copied member by member.</summary>
        internal static Object Clone(Object original, Transform parent, bool worldPositionStays, Vector3? position, Quaternion? rotation)
        {
            if (original == null) throw new ArgumentException("The Object you want to instantiate is null.");
            var source = original as GameObject ?? (original as Component)?.gameObject;
            if (source == null) return original.CloneAsset();

            var map = new Dictionary<Object, Object>();
            var root = CloneHierarchy(source, map);
            foreach (var pair in map.ToList())
                if (pair.Key is Component && !(pair.Key is Transform))
                    CopySerializedFields(pair.Key, pair.Value, map, 0);
            root.name = source.name + "(Clone)";

            var rootActive = root.m_ActiveSelf;
            root.m_ActiveSelf = false;
            if (parent != null) root.transform.SetParent(parent, worldPositionStays);
            if (position.HasValue) root.transform.position = position.Value;
            if (rotation.HasValue) root.transform.rotation = rotation.Value;
            root.SetActive(rootActive);
            return map[original];
        }

        private static GameObject CloneHierarchy(GameObject source, Dictionary<Object, Object> map)
        {
            var transform = (Transform)Activator.CreateInstance(source.transform.GetType(), true);
            var copy = new GameObject(source.name, transform) { tag = source.tag, layer = source.layer };
            copy.m_ActiveSelf = false;
            map[source] = copy;
            map[source.transform] = transform;
            CopySerializedFields(source.transform, transform, map, 0);
            foreach (var component in source.m_Components.Where(c => !(c is Transform)))
            {
                var clone = (Component)Activator.CreateInstance(component.GetType(), true);
                copy.Attach(clone);
                if (clone is MonoBehaviour behaviour && !copy.m_IsAsset) s_Behaviours.Add(behaviour);
                map[component] = clone;
            }
            foreach (var child in source.transform.m_Children)
                CloneHierarchy(child.gameObject, map).transform.SetParent(transform, false);
            copy.m_ActiveSelf = source.m_ActiveSelf;
            return copy;
        }

        private static void CopySerializedFields(object source, object target, Dictionary<Object, Object> map, int depth)
        {
            for (var type = source.GetType(); type != null && type != typeof(Object) && type != typeof(object); type = type.BaseType)
            {
                foreach (var field in type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (field.IsInitOnly || field.IsDefined(typeof(NonSerializedAttribute))) continue;
                    if (!field.IsPublic && field.GetCustomAttribute<SerializeField>() == null) continue;
                    if (TryCopyValue(field.GetValue(source), map, depth, out var value))
                        field.SetValue(target, value);
                }
            }
        }

        private static bool TryCopyValue(object value, Dictionary<Object, Object> map, int depth, out object copy)
        {
            copy = value;
            switch (value)
            {
                case null:
                case string _:
                    return true;
                case Object obj:
                    copy = map.TryGetValue(obj, out var mapped) ? mapped : obj;
                    return true;
                case Delegate _:
                    return false;
                case Array array:
                    var elementType = array.GetType().GetElementType();
                    var newArray = Array.CreateInstance(elementType, array.Length);
                    for (var i = 0; i < array.Length; i++)
                        if (TryCopyValue(array.GetValue(i), map, depth + 1, out var element))
                            newArray.SetValue(element, i);
                    copy = newArray;
                    return true;
                case IList list when value.GetType().IsGenericType && value.GetType().GetGenericTypeDefinition() == typeof(List<>):
                    var newList = (IList)Activator.CreateInstance(value.GetType());
                    foreach (var item in list)
                        newList.Add(TryCopyValue(item, map, depth + 1, out var element) ? element : null);
                    copy = newList;
                    return true;
            }
            var type = value.GetType();
            // Any struct is copied whole here, private fields included. Unity's Instantiate copies
            // only what its serializer keeps, so in Unity a field of a struct type not marked
            // [Serializable] comes out at its default.
            if (type.IsValueType) return true;
            if (!type.IsDefined(typeof(SerializableAttribute), false) || value is IEnumerable || depth >= 10) return false;
            copy = Activator.CreateInstance(type, true);
            CopySerializedFields(value, copy, map, depth + 1);
            return true;
        }

        #endregion
    }
}
