/*
 * Code-behind for a WPF user control whose only content is a WebBrowser named browser.
 */
using System.Windows;
using System.Windows.Controls;

namespace IxraVan
{
    /// <summary>
    /// Interaction logic for BrowserHost.xaml
    /// </summary>
    public partial class BrowserHost : UserControl
    {
        public BrowserHost()
        {
            InitializeComponent();
        }
    }
}
