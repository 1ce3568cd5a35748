/*
 * Shrinks an image given as bytes so that its longer side becomes 120 pixels, keeping the aspect
 * ratio. It redraws the image with high-quality bicubic scaling onto a 24-bit RGB bitmap and
 * returns the result re-encoded as JPEG bytes. CalculateDimensions supplies the new size that
 * ResizeImageFile draws into.
 */
using System.Web;
using System.Drawing;
using System.Drawing.Imaging;
using System.Drawing.Drawing2D;
using System.IO;
using System.Web.UI;





public class ResizeImg
{

    #region 按比例裁剪图片
    public static byte[] ResizeImageFile(byte[] imageFile)
    {
        // The bound for the longer side; CalculateDimensions scales the other side to match it.
        int targetSize = 120;
		using (Image oldImage = Image.FromStream(new MemoryStream(imageFile)))
		{
			Size newSize = CalculateDimensions(oldImage.Size, targetSize);
			
			using (Bitmap newImage = new Bitmap(newSize.Width, newSize.Height, PixelFormat.Format24bppRgb))
			{
				
				using (Graphics canvas = Graphics.FromImage(newImage))
				{
					canvas.SmoothingMode = SmoothingMode.AntiAlias;
					canvas.InterpolationMode = InterpolationMode.HighQualityBicubic;
					canvas.PixelOffsetMode = PixelOffsetMode.HighQuality;
					// Drawing into a rectangle of exactly newSize stretches the whole source into
					// the bitmap, so nothing is cropped.
					canvas.DrawImage(oldImage, new Rectangle(new Point(0,0), newSize));
					 MemoryStream m = new MemoryStream();
                     newImage.Save(m, System.Drawing.Imaging.ImageFormat.Jpeg);
                  return   m.ToArray();
				}
			}
		}
    }

    private static Size CalculateDimensions(Size oldSize, int targetSize)
    {
        Size newSize = new Size();
        // Example: 400x300 is not taller than wide, so width becomes 120 and height
        // 300*(120/400)=90; 300x400 gives 90x120; a square goes to the else branch and becomes
        // 120x120. The float cast keeps the ratio from collapsing to 0 in integer division, and
        // the final int cast truncates.
        if (oldSize.Height > oldSize.Width)
        {
            newSize.Width = (int)(oldSize.Width *( (float)targetSize / oldSize.Height));
            newSize.Height = targetSize;
        }
        else
        {
            newSize.Width = targetSize;
            newSize.Height = (int)(oldSize.Height * ((float)targetSize / oldSize.Width));
        }

        return newSize;

    }

    #endregion
}
