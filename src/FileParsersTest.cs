/*
 * A test component that, in Awake, runs the PNG and JPG file parsers on two byte assets. Each
 * parse reports through Debug.Log whether the file structure was recognized. On success, the first
 * image entry is decoded into a texture and shown on its RawImage. A failed parse returns early,
 * so that image is left unchanged.
 */
using Scripts.Utils.ImageFiles;
using UnityEngine;
using UnityEngine.UI;

namespace Scripts
{
    public class FileParsersTest : MonoBehaviour
    {
        public RawImage PngRawImage;
        public RawImage JpgRawImage;

        public TextAsset pngFile;
        public TextAsset jpgFile;

        private void Awake()
        {
            TestPng();
            TestJpg();
        }

        public void TestPng()
        {
            PngFileParser parser = new PngFileParser();
            
            // The raw file bytes come from a TextAsset; the same array is used for parsing and for
            // decoding the texture.
            byte[] pngBytes = pngFile.bytes;
            if(parser.ParseFileConfiguration(pngBytes) == true)
            {
                Debug.Log("png file configuration is recognized");
            }
            else
            {
                Debug.Log("failed to recognize png file structure");
                return;
            }

            // ParseFileConfiguration fills ImageEntries, and only the first entry is decoded. The
            // early return above means this runs only after a successful parse.
            PngRawImage.texture = parser.GetTexture(parser.ImageEntries[0], pngBytes);
        }

        public void TestJpg()
        {
            JpgFileParser parser = new JpgFileParser();

            byte[] jpgBytes = jpgFile.bytes;
            if(parser.ParseFileConfiguration(jpgBytes) == true)
            {
                Debug.Log("jpg file configuration is recognized");
            }
            else
            {
                Debug.Log("failed to recognize jpg file structure");
                return;
            }

            // Same flow as the PNG test: the first parsed entry is decoded from the same bytes.
            JpgRawImage.texture = parser.GetTexture(parser.ImageEntries[0], jpgBytes);
        }

    }
}
