/*
 * Lists the gesture patterns from FirstPage.alldata in two list views and lets the user select one
 * and continue. Clicking a gesture button highlights it and stores it in buttonTmp, replacing the
 * previous highlight. Next opens Page3 for that stored selection, while Delete removes the stored
 * gesture from the pattern list. In the basic edition, creating and deleting gestures show a
 * prompt instead. The remaining handlers go back to a new FirstPage or open dialogs.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Navigation;
using System.ComponentModel;

namespace Gesture2Launch
{
    /// <summary>
    /// SecondPage.xaml 的互動邏輯
    /// </summary>
    public partial class SecondPage : Page
    {

        public SecondPage()
        {
            InitializeComponent();
            this.DataContext = FirstPage.alldata;
            // The two lists sort by GestureName in opposite directions: the first descending, the
            // second ascending.
            TheListView.Items.SortDescriptions.Add(new SortDescription("GestureName", ListSortDirection.Descending));
            TheListView1.Items.SortDescriptions.Add(new SortDescription("GestureName", ListSortDirection.Ascending));

            if (App.is_Basic)
            {
                // Only greys the button and shows a lock; Add_btn_click enforces the restriction
                // itself.
                Create_btn_text.Foreground = new SolidColorBrush(Color.FromRgb(172, 172, 172));
                Create_btn_lock_icon.Visibility = Visibility.Visible;
            }

        }

        /// <summary>
        /// Navigates straight from the clicked button, without needing a prior selection. It
        /// returns silently when the sender is not a Button or its DataContext is not a
        /// GesturePattern.
        /// </summary>
        private void Choose_Gesture(object sender, RoutedEventArgs e)
        {
            Button theBtn = sender as Button;
            if (theBtn == null)
            {
                return;
            }

            GesturePattern item = theBtn.DataContext as GesturePattern;
            if (item == null)
            {
                return;
            }
            Page3 page3 = new Page3(item.GestureName, true, 2);
            NavigationService.Navigate(page3);
        }
        /// <summary>
        /// Currently highlighted gesture button, set by Button_Click and Button_Click_default and
        /// read by Next_Click and Rm_btn_click.
        /// </summary>
        public Button buttonTmp;
        private void Next_Click(object sender, RoutedEventArgs e)
        {

            // Uses the stored selection rather than the sender, so it does nothing until a gesture
            // button has been clicked.
            Button theBtn = buttonTmp;
            if (theBtn == null)
            {
                return;
            }

            GesturePattern item = theBtn.DataContext as GesturePattern;
            if (item == null)
            {
                return;
            }
            Page3 page3 = new Page3(item.GestureName, true, 2);
            NavigationService.Navigate(page3);
        }

        private void Button_Click(object sender, RoutedEventArgs e)
        {
            // The previous selection is reset to the unselected grey #dcdddd before the new one
            // gets the #bee6fd fill and #3c7fb1 border.
            if (buttonTmp != null) {
                Color c = (Color)ColorConverter.ConvertFromString("#dcdddd");
                buttonTmp.Background = new SolidColorBrush(c);
                buttonTmp.BorderBrush = new SolidColorBrush(c);
            }
            buttonTmp = sender as Button;
            Color b = (Color)ColorConverter.ConvertFromString("#bee6fd");
            Color d = (Color)ColorConverter.ConvertFromString("#3c7fb1");
            buttonTmp.Background = new SolidColorBrush(b);
            buttonTmp.BorderBrush = new SolidColorBrush(d);

            if (Save.IsEnabled == false)
            {
                Save.IsEnabled = true;
            }


            // Delete is enabled only outside the basic edition.
            if ((App.is_Basic == false) && (DeleteButton.IsEnabled == false))
            {
                DeleteButton.IsEnabled = true;
            }

        }


        /// <summary>
        /// Highlights the same way as Button_Click but always disables Delete, so a gesture
        /// selected here cannot be removed.
        /// </summary>
        private void Button_Click_default(object sender, RoutedEventArgs e)
        {
            if (buttonTmp != null)
            {
                Color c = (Color)ColorConverter.ConvertFromString("#dcdddd");
                buttonTmp.Background = new SolidColorBrush(c);
                buttonTmp.BorderBrush = new SolidColorBrush(c);
            }
            buttonTmp = sender as Button;
            Color b = (Color)ColorConverter.ConvertFromString("#bee6fd");
            Color d = (Color)ColorConverter.ConvertFromString("#3c7fb1");
            buttonTmp.Background = new SolidColorBrush(b);
            buttonTmp.BorderBrush = new SolidColorBrush(d);

            if(Save.IsEnabled == false)
            {
                Save.IsEnabled = true;
            }
            DeleteButton.IsEnabled = false;
        }

		private void Back_Click(object sender, RoutedEventArgs e)
		{
            
            // A new FirstPage is created rather than navigating back through the journal.
            FirstPage firstPage = new FirstPage();

            NavigationService.Navigate(firstPage);
        }


		private void About_click(object sender, RoutedEventArgs e)
		{
			AboutWindow_OEm aboutWindow = new AboutWindow_OEm();
			aboutWindow.ShowDialog();

		}

		private void Help_click(object sender, RoutedEventArgs e)
		{

			UserTipWindow helpWindow = new UserTipWindow();
			helpWindow.ShowDialog();
		}

        private void Rm_btn_click(object sender, RoutedEventArgs e)
        {
            // The basic edition shows the CustomizeGesturePrompt resource text and removes
            // nothing.
            if (App.is_Basic)
            {
                String displayString = Application.Current.FindResource("CustomizeGesturePrompt").ToString();
                NoteWindow window2 = new NoteWindow(displayString);
                window2.ShowDialog();
                return;
            }

            if (buttonTmp != null) {
                GesturePattern item = buttonTmp.DataContext as GesturePattern;
                if (item != null)
                {
                    // Removal is by GestureName, so every entry sharing that name is affected as
                    // the model's remove method decides.
                    AllViewModel.removeGestureInPatternList(item.GestureName);
                    DeleteButton.IsEnabled = false;
                }
            }
            
            // Disabled whether or not a gesture was removed.
            Save.IsEnabled = false; 
            

        }

        private void Add_btn_click(object sender, RoutedEventArgs e)
        {
            if ( App.is_Basic)
            {
                String displayString = Application.Current.FindResource("CustomizeGesturePrompt").ToString();
                NoteWindow window2 = new NoteWindow(displayString);
                window2.ShowDialog();
                return;
            }

            AddGesturePage myPage = new AddGesturePage();
            NavigationService.Navigate(myPage);
        }

        private void Setting_click(object sender, RoutedEventArgs e)
        {
            SettingWnd settingWindow = new SettingWnd();
            settingWindow.ShowDialog();
        }

    }
}
