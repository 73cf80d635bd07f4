/*
 * Extends embedded image data with crop rectangle values and a size-adjust flag. The copy
 * constructor copies the base path and URL first, then these five fields.
 */
namespace Scripts.MindMap.Data
{
    public class CroppedImageData : EmbeddedImageData
    {
        public float CropX;
        public float CropY;
        public float CropWidth;
        public float CropHeight;
        public bool ShouldAdjustSourceSize;

        public CroppedImageData()
        {
        }

        public CroppedImageData(CroppedImageData data): base(data)
        {
            CropX = data.CropX;
            CropY = data.CropY;
            CropWidth = data.CropWidth;
            CropHeight = data.CropHeight;
            ShouldAdjustSourceSize = data.ShouldAdjustSourceSize;
        }
    }
}
