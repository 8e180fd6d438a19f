// Stand-in for the Unity engine (UnityEngine.TextAsset): a data file under Resources/ (.json, .txt, .bytes, .csv, .xml...).
using System.Text;

namespace UnityEngine
{
    public class TextAsset : Object
    {
        internal TextAsset(byte[] bytes) { this.bytes = bytes; }

        public byte[] bytes { get; }
        public string text => new UTF8Encoding(false).GetString(bytes).TrimStart('\uFEFF');
    }
}
