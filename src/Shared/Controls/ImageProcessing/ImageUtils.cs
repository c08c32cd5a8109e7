/*
 * Reads the screen's horizontal and vertical DPI from a Graphics for the desktop window handle.
 */
using System;
using System.Drawing;

namespace FTM.Shared.Controls.ImageProcessing
{
    public static class ImageUtils
    {
        public static PointF GetSystemDpi()
        {
            using (var graphics = Graphics.FromHwnd(IntPtr.Zero))
            {
                return new PointF(graphics.DpiX, graphics.DpiY);
            }
        }
    }
}
