/*
 * View model behind the report window. It holds the title and the path of the downloaded PDF, and
 * renders the first page to a bitmap for display whenever the path changes. It offers commands to
 * save a copy, print the bitmap and ask the view to close. Save and print each end by running the
 * close command once they succeed. That command raises CloseRequest, which the window's
 * code-behind turns into Close.
 */
using System;
using System.IO;
using System.Linq;
using System.Security;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using FTM.Shared;
using FTM.Shared.Controls;
using FTM.Shared.Controls.ImageProcessing;
using FTM.Shared.ViewModels;
using Microsoft.Win32;
using PdfiumLite;
using PdfiumLiteWPFExtensions;

namespace FTM.Services.SyncErrorLogReporter.ErrorLogReportWindow
{
    internal class SyncErrorLogReportVm : ViewModelBase, ICloseable
    {
        private string _title;
        private string _imagePath;

        public SyncErrorLogReportVm()
        {
            CommandSaveAs = new RelayCommand(SaveAs);

            CommandPrint = new RelayCommand(Print);

            // BeginInvoke makes the handler run off the calling thread, which is why the view
            // marshals Close through its Dispatcher. The dialog result passed is always false.
            CommandClose = new RelayCommand(() => CloseRequest?.BeginInvoke(null, false, null, null));
        }

        public event EventHandler<bool> CloseRequest;

        public RelayCommand CommandSaveAs { get; }

        public RelayCommand CommandPrint { get; }

        public RelayCommand CommandClose { get; }

        public string Title
        {
            get => _title;
            set
            {
                if (_title != value)
                {
                    _title = value;
                    RaisePropertyChanged(nameof(Title));
                }
            }
        }

        /// <summary>
        /// Changing the path re-renders the bitmap synchronously on the setting thread; assigning
        /// the same path again skips both the render and the notification.
        /// </summary>
        public string ImagePath
        {
            get => _imagePath;
            set
            {
                if (_imagePath != value)
                {
                    _imagePath = value;
                    // ImageReport becomes null when the path is empty or rendering fails, which
                    // later disables printing.
                    ImageReport = GetBitmapFromPdf(PdfRenderFlags.None);
                    RaisePropertyChanged(nameof(ImageReport));
                }
            }
        }

        public BitmapSource ImageReport { get; private set; }

        /// <summary>
        /// These fixed sizes are independent of the rendered bitmap's own dimensions.
        /// </summary>
        public int ImageHeight => 600;

        public int ImageWidth => 400;

        /// <summary>
        /// Renders only the first page at the system DPI. Any exception, such as a missing file, an
        /// unreadable PDF or a document with no pages (First throws), is swallowed and yields null.
        /// </summary>
        private BitmapSource GetBitmapFromPdf(PdfRenderFlags renderFlag)
        {
            if (string.IsNullOrEmpty(_imagePath))
            {
                return null;
            }

            BitmapSource retVal = null;
            var dpi = ImageUtils.GetSystemDpi();

            try
            {
                using (var pdfDoc = PdfDocument.OpenPdfDocument(_imagePath))
                {
                    retVal = pdfDoc.Pages.First()
                        .Render(dpi.X, dpi.Y, 1, PdfPageOrientation.Normal, renderFlag, null);
                }
            }
            catch (Exception)
            {
                // ignored
            }

            return retVal;
        }

        private void SaveAs()
        {
            var saveFileDialog = new SaveFileDialog { Filter = "Pdf Files(*.pdf)|*.pdf|All(*.*)|*" };
            var result = saveFileDialog.ShowDialog();

            if (result == true)
            {
                if (string.IsNullOrEmpty(saveFileDialog.FileName))
                {
                    return;
                }

                // The target file is created or truncated before the source PDF is opened. If
                // opening or saving fails, the method returns and the window stays open.
                using (var outputStream = new FileStream(saveFileDialog.FileName, FileMode.Create, FileAccess.Write))
                {
                    try
                    {
                        using (var pdfDoc = PdfDocument.OpenPdfDocument(_imagePath))
                        {
                            pdfDoc.Save(outputStream);
                        }
                    }
                    catch (Exception)
                    {
                        return;
                    }
                }

                // Reached only after a successful save, so the window closes only then.
                CommandClose.Execute(null);
            }
        }

        private void Print()
        {
            // Without a rendered bitmap there is nothing to print, so no dialog is shown.
            if (ImageReport == null)
            {
                return;
            }

            var printDialog = new PrintDialog();
            var result = printDialog.ShowDialog();

            if (result == true)
            {
                var visual = new DrawingVisual();
                using (var drawingContext = visual.RenderOpen())
                {
                    // The bitmap is drawn at the origin at its own Width and Height, which WPF
                    // measures in device-independent units.
                    drawingContext.DrawImage(ImageReport,
                        new System.Windows.Rect {Width = ImageReport.Width, Height = ImageReport.Height});
                }

                printDialog.PrintVisual(visual, string.Empty);

                CommandClose.Execute(null);
            }
        }
    }
}
