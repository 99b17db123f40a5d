/*
 * A call notification window placed in the bottom-right corner of the primary screen. Clicking the
 * window or its Show button passes the view model's Tag to OnIncomingCallWindowClicked. The close
 * button and the end of the dismiss animation close the window and raise
 * OnIncomingCallWindowClosed, while Destroy closes it without raising anything. The close button
 * is visible only while the mouse is over the window.
 */
using System;
using System.Windows;
using System.Windows.Media;


using System.Windows.Media.Animation;
using System.Windows.Controls.Primitives;
using System.Windows.Controls;
using System.Windows.Shapes;
using System.Windows.Input;

namespace IxraVan
{
    public class IncomingCallClickedEventArgs : EventArgs
    {
        public string Tag { get; set; }
    }

    public partial class IncomingCallPopup : Window
    {
        public delegate void IncomingCallWindowClosed(object sender, EventArgs e);
        public delegate void IncomingCallWindowClicked(object sender, IncomingCallClickedEventArgs e);

        public IncomingCallWindowClicked OnIncomingCallWindowClicked { get; set; }
        public IncomingCallWindowClosed OnIncomingCallWindowClosed { get; set; }

        /// <summary>
        /// Cleared by Destroy so the queued positioning does nothing once the popup has been torn
        /// down.
        /// </summary>
        bool alive = true;
        public IncomingCallPopup()
        {
            InitializeComponent();
            // Once the window is laid out, move it to the bottom right of the primary screen's working area
            Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.ApplicationIdle, new Action
            (
                delegate()
                {
                    if (!alive) { return; }
                    System.Drawing.Rectangle workingArea = System.Windows.Forms.Screen.PrimaryScreen.WorkingArea;
                    // Screen.WorkingArea is in device pixels while Left and Top are
                    // device-independent units, so the corner is converted with
                    // TransformFromDevice. Example: at 150% scaling, a corner of 2880,1560 becomes
                    // 1920,1040, and a 300x100 window gets Left 1610 and Top 940.
                    Matrix m = PresentationSource.FromVisual(this).CompositionTarget.TransformFromDevice;
                    System.Windows.Point corner = m.Transform(new System.Windows.Point(workingArea.Right, workingArea.Bottom));
                    // Running at ApplicationIdle means layout has finished, so ActualWidth and
                    // ActualHeight are already set.
                    Left = corner.X - ActualWidth - 10;
                    Top = corner.Y - ActualHeight;
                }
            ));
        }

        public void Destroy()
        {
            alive = false;
            Close();
        }

        private void PopupDismissedAnimation_Completed(object sender, EventArgs e)
        {
            Close();
            // Closed is raised with the animation's sender, after the window has closed.
            OnIncomingCallWindowClosed(sender, e);
        }

        private void CloseButton_Click(object sender, RoutedEventArgs e)
        {
            Close();
            OnIncomingCallWindowClosed(sender, e);
        }


        private ChatNotifyViewModel ViewModel
        {
            // Null when DataContext is not a ChatNotifyViewModel; both click handlers read Tag
            // from it.
            get { return DataContext as ChatNotifyViewModel; }
        }

        private void MessageWindow_Activated(object sender, EventArgs e)
        {
            
        }

        private void MessageWindow_DataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
        }

        private void MessageWindow_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            IncomingCallClickedEventArgs eventArgs = new IncomingCallClickedEventArgs { Tag = ViewModel.Tag };
            OnIncomingCallWindowClicked(sender, eventArgs);
        }

        private void ShowButton_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            IncomingCallClickedEventArgs eventArgs = new IncomingCallClickedEventArgs { Tag = ViewModel.Tag };
            OnIncomingCallWindowClicked(sender, eventArgs);
        }

        private void Window_MouseEnter(object sender, MouseEventArgs e)
        {
            CloseButton.Visibility = System.Windows.Visibility.Visible;
        }

        private void MessageWindow_MouseLeave(object sender, MouseEventArgs e)
        {
            CloseButton.Visibility = System.Windows.Visibility.Collapsed;
        }
    }
}
