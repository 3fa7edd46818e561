// Stand-in for UnityEngine's TextAsset: the contents of a file under Resources/.
using System.Text;

namespace UnityEngine
{
    public class TextAsset : Object
    {
        private readonly byte[] m_Bytes;

        private TextAsset()
        {
            m_Bytes = new byte[0];
        }

        internal TextAsset(string name, byte[] bytes)
        {
            this.name = name;
            m_Bytes = bytes;
        }

        public string text
        {
            get
            {
                // A byte order mark at the start is not part of the text.
                string decoded = Encoding.UTF8.GetString(m_Bytes);
                return decoded.Length > 0 && decoded[0] == '\uFEFF' ? decoded.Substring(1) : decoded;
            }
        }

        public override string ToString()
        {
            return text;
        }
    }
}
