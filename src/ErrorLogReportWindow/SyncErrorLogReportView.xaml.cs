/*
 * Code-behind for the report window: it follows whichever view model is set as DataContext and
 * closes the window when that model raises CloseRequest, while the close button closes it
 * directly.
 */
using System.Windows;
using FTM.Shared.Controls;

namespace FTM.Services.SyncErrorLogReporter.ErrorLogReportWindow
{
    /// <summary>
    /// Interaction logic for SyncErrorLogReportView.xaml
    /// </summary>
    public partial class SyncErrorLogReportView
    {
        public SyncErrorLogReportView()
        {
            InitializeComponent();
            // Subscribing here catches the DataContext that ReportViewManager sets right after
            // construction.
            DataContextChanged += OnDataContextChanged;
        }

        private void OnDataContextChanged(object sender, DependencyPropertyChangedEventArgs eventArgs)
        {
            // The DataContext must be an ICloseable or null; any other type makes these casts
            // throw.
            var oldVm = (ICloseable)eventArgs.OldValue;
            var newVm = (ICloseable)eventArgs.NewValue;
            if (oldVm != null)
            {
                // Unhooking the old model stops a replaced view model from still closing this
                // window.
                oldVm.CloseRequest -= OnCloseRequest;
            }

            if (newVm != null)
            {
                newVm.CloseRequest += OnCloseRequest;
            }
        }

        private void OnCloseRequest(object sender, bool dialogResult)
        {
            // have to use Dispatcher.Invoke because Close() can't be called from another thread other than UI thread
            Dispatcher.Invoke(Close);
        }

        private void Close_OnClick(object sender, RoutedEventArgs e)
        {
            Close();
        }
    }
}
