// Stand-in for UnityEngine.AnimationCurve and Keyframe (Unity engine, not available here): Hermite evaluation
// between keys, clamped outside the first and last key.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    [Serializable]
    public struct Keyframe
    {
        public float time;
        public float value;
        public float inTangent;
        public float outTangent;
        public int tangentMode;

        public Keyframe(float time, float value) : this(time, value, 0f, 0f) { }

        public Keyframe(float time, float value, float inTangent, float outTangent)
        {
            this.time = time;
            this.value = value;
            this.inTangent = inTangent;
            this.outTangent = outTangent;
            tangentMode = 0;
        }
    }

    [Serializable]
    public class AnimationCurve
    {
        [SerializeField] private List<Keyframe> _keys = new List<Keyframe>();

        public AnimationCurve() { }

        public AnimationCurve(params Keyframe[] keys) { this.keys = keys; }

        public Keyframe[] keys
        {
            get => _keys.ToArray();
            set
            {
                _keys.Clear();
                if (value != null) _keys.AddRange(value);
                _keys.Sort((a, b) => a.time.CompareTo(b.time));
            }
        }

        public int length => _keys.Count;

        public Keyframe this[int index] => _keys[index];

        /// <summary>Returns the index of the added key, or -1 when a key already stands at that time.</summary>
        public int AddKey(Keyframe key)
        {
            var index = 0;
            while (index < _keys.Count && _keys[index].time < key.time) index++;
            if (index < _keys.Count && _keys[index].time == key.time) return -1;
            _keys.Insert(index, key);
            return index;
        }

        /// <summary>Adds a key whose tangents are the slope between its neighbours.</summary>
        public int AddKey(float time, float value)
        {
            var index = AddKey(new Keyframe(time, value));
            if (index < 0) return index;
            var previous = _keys[Math.Max(index - 1, 0)];
            var next = _keys[Math.Min(index + 1, _keys.Count - 1)];
            var slope = next.time > previous.time ? (next.value - previous.value) / (next.time - previous.time) : 0f;
            _keys[index] = new Keyframe(time, value, slope, slope);
            return index;
        }

        /// <summary>
        /// Moving a key onto the time of another key drops it here and returns -1, because the key
        /// is removed before AddKey refuses the clash; Unity instead keeps the moved key at its old
        /// time.
        /// </summary>
        public int MoveKey(int index, Keyframe key)
        {
            _keys.RemoveAt(index);
            return AddKey(key);
        }

        public float Evaluate(float time)
        {
            if (_keys.Count == 0) return 0f;
            if (time <= _keys[0].time) return _keys[0].value;
            var last = _keys[_keys.Count - 1];
            if (time >= last.time) return last.value;

            var i = 1;
            while (_keys[i].time < time) i++;
            var k0 = _keys[i - 1];
            var k1 = _keys[i];
            if (float.IsInfinity(k0.outTangent) || float.IsInfinity(k1.inTangent)) return k0.value;

            var dt = k1.time - k0.time;
            var t = (time - k0.time) / dt;
            var t2 = t * t;
            var t3 = t2 * t;
            return (2f * t3 - 3f * t2 + 1f) * k0.value + (t3 - 2f * t2 + t) * k0.outTangent * dt +
                   (-2f * t3 + 3f * t2) * k1.value + (t3 - t2) * k1.inTangent * dt;
        }
    }
}
