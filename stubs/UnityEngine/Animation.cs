// Stand-ins for the legacy UnityEngine.Animation, AnimationState and AnimationClip (Unity engine, not available
// here). A clip holds curves by the path of a transform below the Animation's object; Sample writes each enabled
// state's curves that have keys, at the state's time, onto those transforms (localPosition, localRotation) and
// GameObject active flags (m_IsActive). Nothing plays by itself.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public class AnimationClip : Object
    {
        internal readonly Dictionary<(string path, Type type, string property), AnimationCurve> m_Curves =
            new Dictionary<(string, Type, string), AnimationCurve>();

        public bool legacy { get; set; }

        /// <summary>The clip keeps a copy of the curve; setting it again replaces it.</summary>
        public void SetCurve(string relativePath, Type type, string propertyName, AnimationCurve curve) =>
            m_Curves[(relativePath, type, propertyName)] = new AnimationCurve(curve.keys);

        /// <summary>Negates each rotation key (x, y, z, w) that points away from the key before it, so the
        /// interpolation between keys takes the short way round.</summary>
        public void EnsureQuaternionContinuity()
        {
            foreach (var (path, type, _) in m_Curves.Keys.Where(k => k.property == "localRotation.x").ToList())
            {
                var curves = "xyzw".Select(c => m_Curves[(path, type, "localRotation." + c)]).ToArray();
                var keys = curves.Select(c => c.keys).ToArray();
                for (var i = 1; i < keys[0].Length; i++)
                {
                    if (keys.Sum(k => k[i - 1].value * k[i].value) >= 0f) continue;
                    foreach (var k in keys) k[i] = new Keyframe(k[i].time, -k[i].value, -k[i].inTangent, -k[i].outTangent);
                }
                for (var c = 0; c < 4; c++) curves[c].keys = keys[c];
            }
        }
    }

    public class AnimationState
    {
        internal AnimationClip m_Clip;
        public bool enabled { get; set; }
        public float weight { get; set; }
        public float time { get; set; }
    }

    public class Animation : Behaviour
    {
        private readonly Dictionary<string, AnimationState> m_States = new Dictionary<string, AnimationState>();

        public bool playAutomatically { get; set; } = true;
        public AnimationClip clip { get; set; }

        /// <summary>Adds the clip as a state under the name, replacing a state of that name.</summary>
        public void AddClip(AnimationClip clip, string newName) => m_States[newName] = new AnimationState { m_Clip = clip };

        /// <summary>The state of that name, or null.</summary>
        public AnimationState this[string name] => m_States.TryGetValue(name, out var state) ? state : null;

        public void Sample()
        {
            foreach (var state in m_States.Values.Where(s => s.enabled && s.weight > 0f))
            {
                var rotations = new Dictionary<Transform, float[]>();
                foreach (var pair in state.m_Clip.m_Curves)
                {
                    var target = Find(pair.Key.path);
                    if (target == null || pair.Value.length == 0) continue;
                    var value = pair.Value.Evaluate(state.time);
                    var property = pair.Key.property;
                    var axis = "xyzw".IndexOf(property[property.Length - 1]);
                    if (property == "m_IsActive")
                        target.gameObject.SetActive(value > 0.5f);
                    else if (property.StartsWith("localPosition."))
                    {
                        var position = target.localPosition;
                        position[axis] = value;
                        target.localPosition = position;
                    }
                    else if (property.StartsWith("localRotation."))
                    {
                        if (!rotations.TryGetValue(target, out var q))
                        {
                            var r = target.localRotation;
                            rotations[target] = q = new[] { r.x, r.y, r.z, r.w };
                        }
                        q[axis] = value;
                    }
                }
                foreach (var pair in rotations)
                    pair.Key.localRotation = new Quaternion(pair.Value[0], pair.Value[1], pair.Value[2], pair.Value[3]);
            }
        }

        private Transform Find(string path)
        {
            var target = transform;
            foreach (var name in path.Split('/').Where(n => n.Length > 0))
            {
                target = target.Cast<Transform>().FirstOrDefault(t => t.name == name);
                if (target == null) return null;
            }
            return target;
        }
    }
}
