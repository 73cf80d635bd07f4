// Stand-in for the Unity engine's TextAsset; the byte[] constructor is the stand-in's own, so binary assets can be given in code (stubs/UnityEngine, assets).
using System.Text;

namespace UnityEngine
{
    public class TextAsset : Object
    {
        private readonly byte[] _bytes;

        public TextAsset() : this(string.Empty)
        {
        }

        public TextAsset(string text)
        {
            _bytes = Encoding.UTF8.GetBytes(text ?? string.Empty);
        }

        public TextAsset(byte[] bytes)
        {
            _bytes = bytes != null ? (byte[])bytes.Clone() : new byte[0];
        }

        public string text
        {
            get { return Encoding.UTF8.GetString(_bytes); }
        }

        public byte[] bytes
        {
            get { return (byte[])_bytes.Clone(); }
        }

        public override string ToString()
        {
            return text;
        }
    }
}
