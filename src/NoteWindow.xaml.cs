/*
 * A modal note dialog that shows text passed in by its caller. Cancel only closes it, while OK
 * closes it and then opens AboutWindow_OEm as a modal dialog.
 */
using System;
using System.Windows;
using System.Windows.Controls;

namespace Gesture2Launch
{
    /// <summary>
    /// Interaction logic for NoteWindow.xaml
    /// </summary>
    public partial class NoteWindow : Window
    {
        public NoteWindow(String text)
        {
            InitializeComponent();
            this.Warning_text.Text = text;
        }

        private void Cancel_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }

        private void OK_click(object sender, RoutedEventArgs e)
        {
            AboutWindow_OEm aboutwindow = new AboutWindow_OEm();
            // Close runs before ShowDialog, so the note is gone while the second dialog blocks,
            // and the handler returns only once that dialog closes.
            this.Close();
            aboutwindow.ShowDialog();
        }


    }
}
