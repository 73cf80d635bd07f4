// Stand-in for the Unity engine's Gradient and its colour and alpha keys (stubs/UnityEngine, rendering).
using System;

namespace UnityEngine
{
    [Serializable]
    public struct GradientColorKey
    {
        public Color color;
        public float time;

        public GradientColorKey(Color col, float time)
        {
            color = col;
            this.time = time;
        }
    }

    [Serializable]
    public struct GradientAlphaKey
    {
        public float alpha;
        public float time;

        public GradientAlphaKey(float alpha, float time)
        {
            this.alpha = alpha;
            this.time = time;
        }
    }

    public enum GradientMode
    {
        Blend = 0,
        Fixed = 1
    }

    [Serializable]
    public class Gradient
    {
        private GradientColorKey[] _colorKeys = { new GradientColorKey(Color.white, 0f), new GradientColorKey(Color.white, 1f) };
        private GradientAlphaKey[] _alphaKeys = { new GradientAlphaKey(1f, 0f), new GradientAlphaKey(1f, 1f) };

        public GradientMode mode { get; set; }

        // As Unity: handed out and taken in as copies, kept sorted by time.
        public GradientColorKey[] colorKeys
        {
            get { return (GradientColorKey[])_colorKeys.Clone(); }
            set
            {
                // Any number of keys is kept here. Unity accepts at most eight colour keys and
                // eight alpha keys.
                _colorKeys = (GradientColorKey[])value.Clone();
                Array.Sort(_colorKeys, (a, b) => a.time.CompareTo(b.time));
            }
        }

        public GradientAlphaKey[] alphaKeys
        {
            get { return (GradientAlphaKey[])_alphaKeys.Clone(); }
            set
            {
                _alphaKeys = (GradientAlphaKey[])value.Clone();
                Array.Sort(_alphaKeys, (a, b) => a.time.CompareTo(b.time));
            }
        }

        public void SetKeys(GradientColorKey[] colorKeys, GradientAlphaKey[] alphaKeys)
        {
            this.colorKeys = colorKeys;
            this.alphaKeys = alphaKeys;
        }

        public Color Evaluate(float time)
        {
            Color color = Color.white;
            if (_colorKeys.Length > 0)
            {
                int i = KeyIndex(_colorKeys.Length, k => _colorKeys[k].time, time);
                color = i < 0 ? _colorKeys[0].color
                    : i >= _colorKeys.Length - 1 ? _colorKeys[_colorKeys.Length - 1].color
                    : Color.LerpUnclamped(_colorKeys[i].color, _colorKeys[i + 1].color, Blend(_colorKeys[i].time, _colorKeys[i + 1].time, time));
            }
            float alpha = 1f;
            if (_alphaKeys.Length > 0)
            {
                int i = KeyIndex(_alphaKeys.Length, k => _alphaKeys[k].time, time);
                alpha = i < 0 ? _alphaKeys[0].alpha
                    : i >= _alphaKeys.Length - 1 ? _alphaKeys[_alphaKeys.Length - 1].alpha
                    : Mathf.LerpUnclamped(_alphaKeys[i].alpha, _alphaKeys[i + 1].alpha, Blend(_alphaKeys[i].time, _alphaKeys[i + 1].time, time));
            }
            color.a = alpha;
            return color;
        }

        // The last key at or before the time; -1 when the time is before every key.
        private static int KeyIndex(int count, Func<int, float> timeOf, float time)
        {
            int index = -1;
            for (int k = 0; k < count && timeOf(k) <= time; k++)
            {
                index = k;
            }
            return index;
        }

        private float Blend(float from, float to, float time)
        {
            if (mode == GradientMode.Fixed)
            {
                return 0f;
            }
            return to > from ? (time - from) / (to - from) : 0f;
        }

        internal Gradient Copy()
        {
            return new Gradient { _colorKeys = _colorKeys, _alphaKeys = _alphaKeys, mode = mode };
        }
    }
}
