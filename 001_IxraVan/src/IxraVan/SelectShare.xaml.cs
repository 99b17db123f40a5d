/*
 * Lets the user pick a screen or window to share. Each ShareableWindow describes one candidate
 * with an ID string, a title and a thumbnail converted from a System.Drawing image. The
 * SelectShare window stores the chosen ID in selectedShareID when Share is clicked and leaves it
 * null on cancel. It then hands control back through OnSelectShareClosed during Closing.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace IxraVan
{
    public class ShareableWindow
    {
        protected System.Windows.Media.Imaging.BitmapImage _bmp;
        public static ShareableWindow newScreen(int id, int index)
        {
            return new ShareableWindow(ShareableWindowType.Screen, id, index);
        }
        public static ShareableWindow newWindow(int id)
        {
            return new ShareableWindow(ShareableWindowType.Window, id, -1);
        }

        protected ShareableWindow(ShareableWindowType type, int id, int index)
        {
            // IDs take the form type:id:0, so screen 5 becomes "screen:5:0" and window 12 becomes
            // "window:12:0".
            if (type == ShareableWindowType.Screen)
            {
                CefID = "screen:" + id.ToString();
                // The zero-based index is shown one-based, so index 0 is formatted as screen 1.
                Title = string.Format(pc_notification.Properties.Resources.SelectShareScreenFormat, index + 1);
            }
            else
            {
                CefID = "window:" + id.ToString();
                Title = "(Unknown)";
            }
            CefID += ":0";
        }

        public string CefID { get; set; }
        public string Title { get; set; }
        public System.Windows.Controls.Image Image { get; set; }
        public ImageSource ImageSource
        {
            get { return _bmp; }
        }

        public void setDrawingImage(System.Drawing.Image img)
        {
            try
            {
                System.IO.MemoryStream bitmapStream = new System.IO.MemoryStream();
                img.Save(bitmapStream, System.Drawing.Imaging.ImageFormat.Bmp);
                // Save leaves the position at the end, so the stream is rewound before BitmapImage
                // reads it.
                bitmapStream.Seek(0, System.IO.SeekOrigin.Begin);
                _bmp = new System.Windows.Media.Imaging.BitmapImage();
                _bmp.BeginInit();
                _bmp.StreamSource = bitmapStream;
                _bmp.EndInit();
            } catch (Exception) {
            }
        }
    }

    /// <summary>
    /// Interaction logic for SelectShare.xaml
    /// </summary>
    public partial class SelectShare : Window
    {
        public delegate void SelectShareClosed(object sender, EventArgs e);
        public SelectShareClosed OnSelectShareClosed;

        public string selectedShareID;

        public SelectShare()
        {
            InitializeComponent();
            selectedShareID = null;
        }

        private void Cancel_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }

        private void Share_Click(object sender, RoutedEventArgs e)
        {
            // SelectedValue is null when nothing is selected or the value is not a string, which
            // leaves selectedShareID null.
            string selectedValue = SelectShareList.SelectedValue as String;
            selectedShareID = selectedValue;
            Close();
        }

        private void SelectShareList_Selected(object sender, RoutedEventArgs e)
        {
            int selectedItemsCount = SelectShareList.SelectedItems.Count;
            // Share stays disabled until the list has a selection.
            ShareBtn.IsEnabled = selectedItemsCount > 0;
        }

        private void Window_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            // This is slightly obscure, but basically we want to make sure our delegate is cleared when the window is closed.
            OnSelectShareClosed(this, e);
            // Clearing after the call means the handler runs once and can still read
            // selectedShareID and DataContext.
            OnSelectShareClosed = null;
            // We clear viewmodel data so the window does not keep it alive
            DataContext = null;
        }
    }
}
