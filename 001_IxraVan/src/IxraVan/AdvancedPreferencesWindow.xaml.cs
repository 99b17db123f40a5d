/*
 * A preferences dialog whose code-behind only closes on button click. The settings it shows come
 * from a Preferences object supplied as DataContext.
 */
using System.Windows;
using System.Windows.Controls;

namespace IxraVan
{
    /// <summary>
    /// Interaction logic for AdvancedPreferencesWindow.xaml
    /// </summary>
    public partial class AdvancedPreferencesWindow : System.Windows.Window
    {
        protected string lastSelectedFile;

        public AdvancedPreferencesWindow()
        {
            InitializeComponent();
        }

        private void Button_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }

        /// <summary>
        /// Null when DataContext is unset or is not a Preferences.
        /// </summary>
        Preferences Preferences
        {
            get
            {
                return DataContext as Preferences;
            }
        }
    }
}
