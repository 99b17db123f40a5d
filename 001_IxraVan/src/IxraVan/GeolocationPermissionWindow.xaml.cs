/*
 * Asks the user to allow location access. The answer is kept in permitted, which only the Yes
 * button sets, and is reported to the host from the Closing handler. Closing by No, by the title
 * bar or from code therefore reports Allowed = false.
 */
using System;
using System.Windows;
using System.Windows.Controls;

namespace IxraVan
{
    public class GeolocationPermissionEventArgs : EventArgs
    {
        public bool Allowed { get; set; }
    }

    /// <summary>
    /// Interaction logic for GeolocationPermissionWindow.xaml
    /// </summary>
    public partial class GeolocationPermissionWindow : Window
    {
        public delegate void GeolocationPermissionClosed(object sender, GeolocationPermissionEventArgs e);
        public GeolocationPermissionClosed OnGeolocationPermissionClosed;
        public bool permitted = false;

        public GeolocationPermissionWindow()
        {
            InitializeComponent();
        }

        private void No_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }

        private void Yes_Click(object sender, RoutedEventArgs e)
        {
            permitted = true;
            Close();
        }

        private void Window_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            // OnGeolocationPermissionClosed must be assigned before the window closes, because it
            // is called directly.
            OnGeolocationPermissionClosed(this, new GeolocationPermissionEventArgs() { Allowed = permitted });
        }
    }
}
