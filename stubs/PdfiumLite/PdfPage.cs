// Stand-in for the PdfiumLite library: a page of a PdfDocument, rendered by PdfiumLiteWPFExtensions.
namespace PdfiumLite
{
    public sealed class PdfPage
    {
        internal PdfPage(byte[] documentContent, int index)
        {
            DocumentContent = documentContent;
            Index = index;
        }

        internal byte[] DocumentContent { get; }

        internal int Index { get; }
    }
}
