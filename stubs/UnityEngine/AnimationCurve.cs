// Stand-in for the Unity engine (UnityEngine): AnimationCurve and Keyframe (Hermite evaluation between keys, clamped outside them).
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public struct Keyframe
    {
        public float time;
        public float value;
        public float inTangent;
        public float outTangent;

        public Keyframe(float time, float value) : this(time, value, 0, 0) { }

        public Keyframe(float time, float value, float inTangent, float outTangent)
        {
            this.time = time;
            this.value = value;
            this.inTangent = inTangent;
            this.outTangent = outTangent;
        }
    }

    [Serializable]
    public class AnimationCurve
    {
        Keyframe[] keyFrames;

        public AnimationCurve(params Keyframe[] keys) { this.keys = keys; }

        public AnimationCurve() : this(new Keyframe[0]) { }

        public Keyframe[] keys
        {
            get { return (Keyframe[])keyFrames.Clone(); }
            set
            {
                List<Keyframe> list = new List<Keyframe>(value ?? new Keyframe[0]);
                list.Sort((a, b) => a.time.CompareTo(b.time));
                keyFrames = list.ToArray();
            }
        }

        public int length { get { return keyFrames.Length; } }

        public Keyframe this[int index] { get { return keyFrames[index]; } }

        /// <summary>
        /// This always adds the key and returns the index of the first key at that time, even if
        /// one already existed; Unity adds nothing in that case and returns -1.
        /// </summary>
        public int AddKey(float time, float value)
        {
            List<Keyframe> list = new List<Keyframe>(keyFrames);
            list.Add(new Keyframe(time, value));
            keys = list.ToArray();
            return Array.FindIndex(keyFrames, k => k.time == time);
        }

        public float Evaluate(float time)
        {
            if (keyFrames.Length == 0)
                return 0;
            if (time <= keyFrames[0].time)
                return keyFrames[0].value;
            Keyframe last = keyFrames[keyFrames.Length - 1];
            if (time >= last.time)
                return last.value;
            int i = 1;
            while (keyFrames[i].time < time)
                i++;
            Keyframe k0 = keyFrames[i - 1], k1 = keyFrames[i];
            float dt = k1.time - k0.time;
            if (dt <= 0 || float.IsInfinity(k0.outTangent) || float.IsInfinity(k1.inTangent))
                return k0.value;
            float s = (time - k0.time) / dt, s2 = s * s, s3 = s2 * s;
            return (2 * s3 - 3 * s2 + 1) * k0.value + (s3 - 2 * s2 + s) * k0.outTangent * dt
                 + (-2 * s3 + 3 * s2) * k1.value + (s3 - s2) * k1.inTangent * dt;
        }

        public static AnimationCurve Linear(float timeStart, float valueStart, float timeEnd, float valueEnd)
        {
            // Equal start and end times give two keys at the same time here, where Unity builds a
            // curve with the start key alone.
            float slope = timeEnd == timeStart ? 0 : (valueEnd - valueStart) / (timeEnd - timeStart);
            return new AnimationCurve(new Keyframe(timeStart, valueStart, 0, slope), new Keyframe(timeEnd, valueEnd, slope, 0));
        }

        public static AnimationCurve EaseInOut(float timeStart, float valueStart, float timeEnd, float valueEnd)
        {
            return new AnimationCurve(new Keyframe(timeStart, valueStart), new Keyframe(timeEnd, valueEnd));
        }
    }
}
