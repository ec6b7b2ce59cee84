using Eto.Drawing;
using Eto.Forms;

namespace MinervaCore.Framework
{
    public static class Utils
    {
        /// <summary>
        /// Image view of an encoded image (PNG, ...), at the given size or else at the image's own size.
        /// </summary>
        public static ImageView ImageViewFromBitmap(byte[] bitmap, Size? size = null)
        {
            Bitmap image = new Bitmap(bitmap);
            return new ImageView { Image = image, Size = size ?? image.Size };
        }
    }
}
