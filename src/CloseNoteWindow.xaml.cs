/*
 * Dialog whose OK button records whether notifications stay on, based on the check box, then
 * closes itself.
 */
using System.Windows;

namespace Gesture2Launch
{
    public partial class CloseNoteWindow : Window
    {


        public CloseNoteWindow()
        {
            InitializeComponent();
        }

        private void OK_click(object sender, RoutedEventArgs e)
        {
            // A checked box turns notifying off.
            if (checkBox.IsChecked == true)
            {
                AllViewModel.setNeedNotify(false);
            }
            else
            {
                AllViewModel.setNeedNotify(true);
            }
            this.Close();
        }




    }
}
