// Stand-in for the maker's framework: user pictures made fit for the access-control server: A turns the
// picture upright by its EXIF orientation, a returns it as a JPEG no larger than MaxSide pixels.
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;

namespace B
{
    public static class BL
    {
        public const int MaxSide = 480;
        private const int OrientationId = 0x0112;

        public static void A(Image image)
        {
            if (!image.PropertyIdList.Contains(OrientationId))
                return;
            switch (image.GetPropertyItem(OrientationId).Value[0])
            {
                case 3: image.RotateFlip(RotateFlipType.Rotate180FlipNone); break;
                case 6: image.RotateFlip(RotateFlipType.Rotate90FlipNone); break;
                case 8: image.RotateFlip(RotateFlipType.Rotate270FlipNone); break;
                default: return;
            }
            image.RemovePropertyItem(OrientationId);
        }

        public static Image a(Image image)
        {
            double scale = Math.Min(1.0, (double)MaxSide / Math.Max(image.Width, image.Height));
            using (Bitmap bitmap = new Bitmap(image, Math.Max(1, (int)(image.Width * scale)), Math.Max(1, (int)(image.Height * scale))))
            {
                MemoryStream jpeg = new MemoryStream();
                bitmap.Save(jpeg, ImageFormat.Jpeg);
                jpeg.Position = 0;
                return Image.FromStream(jpeg);
            }
        }
    }
}
