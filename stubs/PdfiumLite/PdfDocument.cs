// Stand-in for the PdfiumLite library, which no registry serves: only the members the report window calls.
// Pages are read through Docnet.Core (PDFium).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Docnet.Core;
using Docnet.Core.Models;

namespace PdfiumLite
{
    public sealed class PdfDocument : IDisposable
    {
        private readonly byte[] _content;

        private PdfDocument(byte[] content)
        {
            _content = content;
            using (var docReader = DocLib.Instance.GetDocReader(content, new PageDimensions(1)))
            {
                Pages = Enumerable.Range(0, docReader.GetPageCount()).Select(index => new PdfPage(content, index)).ToList();
            }
        }

        public IList<PdfPage> Pages { get; }

        public static PdfDocument OpenPdfDocument(string path) => new PdfDocument(File.ReadAllBytes(path));

        public void Save(Stream stream)
        {
            stream.Write(_content, 0, _content.Length);
        }

        // The document is held as bytes: no PDFium handle stays open between calls.
        public void Dispose()
        {
        }
    }
}
