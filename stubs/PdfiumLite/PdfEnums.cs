// Stand-in for the PdfiumLite library: the render options the report window passes.
using System;

namespace PdfiumLite
{
    [Flags]
    public enum PdfRenderFlags
    {
        None = 0
    }

    public enum PdfPageOrientation
    {
        Normal = 0
    }
}
