// Stands in for OpenNETCF.Drawing.Imaging (the device's COM imaging library): ImagingFactory,
// ImagingFactoryClass, IImagingFactory, IImage, ImageInfo and RECT, with the members Freda2 calls.
// Image files are decoded, measured, thumbnailed and drawn with System.Drawing; the objects are
// managed, not COM. The methods return an HRESULT as the library does (0 = S_OK) and throw on a
// file that cannot be read, as the COM interop does for a failed HRESULT.
using System;
using System.Drawing;
using System.Drawing.Drawing2D;

namespace OpenNETCF.Drawing.Imaging
{
    public struct ImageInfo
    {
        public uint Width;
        public uint Height;
    }

    // A rectangle given by its edges, as the native RECT.
    public class RECT
    {
        public int left;
        public int top;
        public int right;
        public int bottom;

        public RECT(Rectangle r)
        {
            left = r.Left;
            top = r.Top;
            right = r.Right;
            bottom = r.Bottom;
        }

        internal Rectangle ToRectangle()
        {
            return new Rectangle(left, top, right - left, bottom - top);
        }
    }

    public interface IImage
    {
        uint GetImageInfo(out ImageInfo info);
        uint GetThumbnail(uint thumbWidth, uint thumbHeight, out IImage thumbImage);
        uint Draw(IntPtr hdc, RECT dstRect, RECT srcRect);
    }

    public interface IImagingFactory
    {
        uint CreateImageFromFile(string filename, out IImage image);
    }

    public class ImagingFactoryClass : IImagingFactory
    {
        public uint CreateImageFromFile(string filename, out IImage image)
        {
            // The file is read into memory and closed at once, so it is not held open.
            using (Image loaded = Image.FromFile(filename))
            {
                image = new BitmapImage(new Bitmap(loaded));
            }
            return 0;
        }
    }

    public class ImagingFactory : ImagingFactoryClass
    {
    }

    internal class BitmapImage : IImage
    {
        private readonly Bitmap _bitmap;

        internal BitmapImage(Bitmap bitmap)
        {
            _bitmap = bitmap;
        }

        public uint GetImageInfo(out ImageInfo info)
        {
            info = new ImageInfo();
            info.Width = (uint)_bitmap.Width;
            info.Height = (uint)_bitmap.Height;
            return 0;
        }

        // A copy scaled to exactly the size asked for.
        public uint GetThumbnail(uint thumbWidth, uint thumbHeight, out IImage thumbImage)
        {
            Bitmap thumb = new Bitmap((int)Math.Max(1, thumbWidth), (int)Math.Max(1, thumbHeight));
            using (Graphics g = Graphics.FromImage(thumb))
            {
                g.InterpolationMode = InterpolationMode.HighQualityBicubic;
                g.DrawImage(_bitmap, new Rectangle(0, 0, thumb.Width, thumb.Height));
            }
            thumbImage = new BitmapImage(thumb);
            return 0;
        }

        // Draws the whole image (Freda2 gives no srcRect) into dstRect of the device context.
        public uint Draw(IntPtr hdc, RECT dstRect, RECT srcRect)
        {
            using (Graphics g = Graphics.FromHdc(hdc))
            {
                g.DrawImage(_bitmap, dstRect.ToRectangle());
            }
            return 0;
        }
    }
}
