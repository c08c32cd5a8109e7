// Stand-in for the PdfiumLite library's WPF extensions: renders a page through Docnet.Core (PDFium).
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using Docnet.Core;
using Docnet.Core.Models;
using PdfiumLite;

namespace PdfiumLiteWPFExtensions
{
    public static class PdfPageExtensions
    {
        // A Normal orientation leaves the page as it stands; a clip, where given, crops the rendered page.
        public static BitmapSource Render(this PdfPage page, float dpiX, float dpiY, float scale,
            PdfPageOrientation orientation, PdfRenderFlags flags, Int32Rect? clip)
        {
            using (var docReader = DocLib.Instance.GetDocReader(page.DocumentContent, new PageDimensions(dpiX / 72 * scale)))
            using (var pageReader = docReader.GetPageReader(page.Index))
            {
                var width = pageReader.GetPageWidth();
                var height = pageReader.GetPageHeight();
                var bitmap = BitmapSource.Create(width, height, dpiX, dpiY, PixelFormats.Bgra32, null,
                    pageReader.GetImage((RenderFlags)flags), width * 4);
                bitmap.Freeze();
                return clip.HasValue ? new CroppedBitmap(bitmap, clip.Value) : (BitmapSource)bitmap;
            }
        }
    }
}
