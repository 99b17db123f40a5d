/*
 * Code-behind for the preferences dialog, which works on the Preferences object in its
 * DataContext. Buttons close the window, play the notification sound, or open a file picker whose
 * chosen path becomes the custom sound. Selecting the custom sound with no path set opens the
 * picker at once; if nothing is chosen, the sound type goes back to Default.
 */
using System;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Controls;
using Microsoft.Win32;
using pc_notification;

namespace IxraVan

{
    /// <summary>
    /// Interaction logic for PreferencesWindow.xaml
    /// </summary>
    public partial class PreferencesWindow : Window
    {
        protected string lastSelectedFile = null;

        public PreferencesWindow()
        {
            InitializeComponent();
        }

        private void Button_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }

        /// <summary>
        /// Null when DataContext is not a Preferences, so the handlers below would then throw.
        /// </summary>
        private Preferences Preferences => DataContext as Preferences;
        
        private void Play_Click(object sender, RoutedEventArgs e)
        {
            Preferences.playNotificationSound(true);
        }

        private void Browse_Click(object sender, RoutedEventArgs e)
        {
            Microsoft.Win32.OpenFileDialog dlg = new Microsoft.Win32.OpenFileDialog();

            dlg.DefaultExt = ".wav";
            dlg.Filter = pc_notification.Properties.Resources.WindowsSoundFiles;

            // Only the first browse sets a starting folder; later browses set none.
            if (lastSelectedFile == null)
                dlg.InitialDirectory = "C:\\Windows\\Media";

        

            Nullable<bool> result = dlg.ShowDialog();

            if (result == true)
            {
                string filename = dlg.FileName;
                lastSelectedFile = filename;
                Preferences.CustomSoundName = lastSelectedFile;

            }

        }

        private void CustomSound_Selected(object sender, RoutedEventArgs e)
        {
            if (string.IsNullOrEmpty(Preferences.CustomSoundName))
            {
                Browse_Click(null, null);
                if (string.IsNullOrEmpty(Preferences.CustomSoundName))
                {
                    // Queued on the dispatcher so the reset runs after the current selection event
                    // finishes.
                    this.Dispatcher.BeginInvoke(new Action(() =>
                    {
                        Preferences.SoundType = "Default";
                    }));
                }
            }
        }
    }
}
