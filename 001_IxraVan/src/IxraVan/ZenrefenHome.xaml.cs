/*
 * A clickable home panel. A mouse-up anywhere on its grid invokes OnZenrefenHomeClicked with the
 * control as sender, so the host must assign that delegate first.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace IxraVan
{
    /// <summary>
    /// Interaction logic for ZenrefenHome.xaml
    /// </summary>
    public partial class ZenrefenHome : System.Windows.Controls.UserControl
    {
        public delegate void ZenrefenHomeClicked(object sender, EventArgs e);
        public ZenrefenHomeClicked OnZenrefenHomeClicked { get; set; }

        public ZenrefenHome()
        {
            InitializeComponent();
        }

        private void Grid_MouseUp(object sender, MouseButtonEventArgs e)
        {
            OnZenrefenHomeClicked(this, e);
        }
    }
}
