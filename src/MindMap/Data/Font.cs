/*
 * Serializable text style with bold and italic flags and a size that defaults to 12, plus a copy
 * constructor.
 */
using System;

namespace Scripts.MindMap.Data
{
    [Serializable]
    public class Font
    {
        public bool isBold;
        public bool isItalic;
        public int size = 12;

        public Font()
        {
        }

        public Font(Font font)
        {
            this.isBold = font.isBold;
            this.isItalic = font.isItalic;
            this.size = font.size;
        }
    }
}
