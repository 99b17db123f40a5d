/*
 * Lists downloads and turns button clicks and double-clicks into DownloadEventArgs sent to whoever
 * set OnDownloadEvent; the window itself never cancels, reveals or clears anything. The host
 * supplies the collection through DownloadItems. Each row's template binds to DownloadItem's
 * visibility properties, so Cancel shows only while a download is in progress and Show in folder
 * only once it is complete.
 */
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace IxraVan
{
    /// <summary>
    /// Interaction logic for Downloads.xaml
    /// </summary>
    public partial class Downloads : Window
    {
        public Downloads()
        {
            InitializeComponent();
        }

        // Events requested to the main form
        public delegate void DownloadEvent(object sender, DownloadEventArgs args);
        /// <summary>
        /// Invoked directly by every handler, so it must be set before the user can click or
        /// double-click in the window.
        /// </summary>
        public DownloadEvent OnDownloadEvent { get; set; }

        protected ObservableCollection<DownloadItem> _downloadItems;
        /// <summary>
        /// Setting this rebinds the list; after that, adds and removals in the same
        /// ObservableCollection update the list without setting it again.
        /// </summary>
        public ObservableCollection<DownloadItem> DownloadItems { 
            get
            {
                return _downloadItems;
            }
            set
            {
                _downloadItems = value;
                downloadsList.ItemsSource = _downloadItems;
            }
        }

        // Handle item buttons
        private void CancelButton_Click(object sender, RoutedEventArgs e)
        {
            // The clicked button's DataContext is the row's DownloadItem, supplied by the list's
            // ItemTemplate.
            var item = (sender as Button).DataContext as DownloadItem;
            int id = item.DownloadID;
            OnDownloadEvent(this, new DownloadEventArgs() { DownloadItem = item, Operation = DownloadEventArgs.DownloadEvent.Cancel });
        }

        private void RevealButton_Click(object sender, RoutedEventArgs e)
        {
            var item = (sender as Button).DataContext as DownloadItem;
            OnDownloadEvent(this, new DownloadEventArgs() { DownloadItem = item, Operation = DownloadEventArgs.DownloadEvent.Reveal });
        }

        private void RemoveFinishedButton_Click(object sender, RoutedEventArgs e)
        {
            // Carries no item; the receiving handler decides which items count as finished.
            OnDownloadEvent(this, new DownloadEventArgs() { DownloadItem = null, Operation = DownloadEventArgs.DownloadEvent.ClearFinished });
        }

        private void downloadsList_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            var item = downloadsList.SelectedItem as DownloadItem;

            // A double-click with no selected item, or on a download that is not yet complete,
            // does nothing; a completed one is revealed the same way as its Show in folder button.
            if (item == null)
                return;

            if (!item.complete)
                return;

            OnDownloadEvent(this, new DownloadEventArgs() { DownloadItem = item, Operation = DownloadEventArgs.DownloadEvent.Reveal });
        }
    }
}
