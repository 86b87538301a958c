/*
 * Double buffering off screen. CreateDoubleBuffer allocates a bitmap and a Graphics for it for a
 * given size, callers draw through the g property, and Render copies the bitmap onto a target
 * Graphics. Dispose releases both objects, and the finalizer calls Dispose.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;
using RalleNix.util.logging;

namespace RalleNix.Miscellaneous
{
	/// <summary>
	/// Summary description for DBGraphics.
	/// </summary>
	public class DBGraphics : IDisposable
	{
		private Graphics graphics;
		private Bitmap memoryBitmap;
		private int width;
		private int height;

		public DBGraphics()
		{
            width = 0;
            height = 0;
		}
        ~DBGraphics()
        {
            this.Dispose();
        }


        public void Dispose()
        {
            if (memoryBitmap != null)
            {
                memoryBitmap.Dispose();
                memoryBitmap = null;
            }
            if (graphics != null)
            {
                graphics.Dispose();
                graphics = null;
            }
            GC.SuppressFinalize (this);
        }
        /// <summary>
        /// Reallocates only when the size changes or no buffer exists; otherwise it returns true at
        /// once. A zero width or height frees the buffer and returns false. An allocation failure
        /// is logged and returns false with the buffer left null, so CanDoubleBuffer reports false.
        /// The stored size changes only after a successful allocation.
        /// </summary>
        public bool CreateDoubleBuffer(Graphics g, int width, int height)
        {
			bool result = true;
			if (width != this.width || height != this.height || graphics == null)
			{
                if (memoryBitmap != null)
                {
                    memoryBitmap.Dispose();
                    memoryBitmap = null;
                }
                if (graphics != null)
                {
                    graphics.Dispose();
                    graphics = null;
                }
                if (width == 0 || height == 0)
                {
                    return false;
                }
                try
                {
                    memoryBitmap = new Bitmap(width, height);
                    graphics = Graphics.FromImage  (memoryBitmap);
                    this.height = height;
                    this.width = width;
                }
                catch (OutOfMemoryException)
                {
                    // this.width and this.height still hold the previous size here, which the
                    // message reports as the old size.
                    Logger.global.log (Level.SEVERE, "OutOfMemoryException:  CreateDoubleBuffer(width={0}, height={1}) , old width={2}, oldheight={3}",
                        new object[] { width, height, this.width, this.height });
                    result = false;
                }
                catch (Exception ex)
                {
                    Logger.global.severe (ex.Message);
                    result = false;
                }
			}
			return result;
        }
        /// <summary>
        /// Copies the buffer to the origin at its stored size, pixel for pixel.
        /// </summary>
        public void Render(Graphics g)
        {
            if (memoryBitmap != null)
            {
                ImageAttributes IA = new ImageAttributes();

                g.DrawImage(memoryBitmap, new Rectangle(0, 0, width, height), 0, 0, width, height, GraphicsUnit.Pixel, IA);
            }
        }

        /// <summary>
        /// Draws the buffer with its top-left corner at x, y.
        /// </summary>
        public void Render(Graphics g, int x, int y)
        {
            if (memoryBitmap != null)
            {
                g.DrawImage(memoryBitmap, x, y);
            }
        }
        public bool CanDoubleBuffer()
        {
            return (graphics != null);
        }
        public Graphics g
        {
            get { return graphics;}
        }

    }
    /// <summary>
    /// A rectangle paired with a URL string, both exposed as public fields.
    /// </summary>
    public class UrlInfo
    {

        public Rectangle rc = Rectangle.Empty;
        public String Url = String.Empty;
		public UrlInfo()
		{
            rc = new Rectangle();
        }
    }

}
