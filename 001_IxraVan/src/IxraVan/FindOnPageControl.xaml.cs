/*
 * A find-on-page bar that reports search text to its host through delegate properties. Typing,
 * Enter and the Next button search forward, Prev searches backward, and Escape or Close ask the
 * host to close. A pair of keystroke-tracking fields removes a duplicated space that arrives as a
 * second text change after a single space keypress. Both delegates are invoked without null
 * checks, so the host assigns them before the control is used.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace IxraVan
{
    /// <summary>
    /// Interaction logic for FindOnPageControl.xaml
    /// </summary>
    public partial class FindOnPageControl : System.Windows.Controls.UserControl
    {
        public FindOnPageControl()
        {
            this.InitializeComponent();
        }

        /// <summary>
        /// The host calls this after showing the bar so typing goes straight into the search box.
        /// </summary>
        public void onMadeVisible()
        {
            searchText.Focus();
        }

        public delegate void FindOnPageSearchChanged(object sender, FindOnPageEventArgs e);
        public FindOnPageSearchChanged OnFindOnPageSearchChanged { get; set; }

        public delegate void FindOnPageRequestsClose(object sender, EventArgs e);
        public FindOnPageRequestsClose OnFindOnPageRequestsClose { get; set; }

        private bool isSpace;
        private int textChangeCountForSpace;
        
        private void TextBox_TextChanged(object sender, TextChangedEventArgs e)
        {
            if (isSpace)
            {
                textChangeCountForSpace++;
            }
            // Example: Space sets isSpace and resets the count. The first change makes the count
            // 1. A second change before any other key makes it 2 and deletes the character before
            // the caret. That assignment raises TextChanged again with the count at 3, so nothing
            // more is removed.
            if (textChangeCountForSpace == 2)
            {
                int index = searchText.SelectionStart;
                searchText.Text = searchText.Text.Remove(index - 1, 1);
                searchText.SelectionStart = index - 1;
            }
            OnFindOnPageSearchChanged(this, new FindOnPageEventArgs { Text = searchText.Text, Next = true });
        }

        private void searchText_KeyDown(object sender, System.Windows.Input.KeyEventArgs e)
        {
            if (e.Key == Key.Escape)
            {
                OnFindOnPageRequestsClose(this, e);
            }
            else if (e.Key == Key.Return)
            {
                OnFindOnPageSearchChanged(this, new FindOnPageEventArgs { Text = searchText.Text, Next = true });
            }
        }

        private void Close_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            OnFindOnPageRequestsClose(this, e);
        }

        private void Next_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            OnFindOnPageSearchChanged(this, new FindOnPageEventArgs { Text = searchText.Text, Next = true });
        }

        private void Prev_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            OnFindOnPageSearchChanged(this, new FindOnPageEventArgs { Text = searchText.Text, Next = false });
        }

        private void searchText_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            // Hack to fix CEF when pressing spacebar after find has shown
            isSpace = e.Key == Key.Space;
            textChangeCountForSpace = 0;
        }
    }
}
