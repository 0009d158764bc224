/*
 * Shows the gesture-to-action mappings held in a static view model shared across page instances,
 * and routes the user to other pages for adding or editing them. The global switch decides whether
 * an overlay covers the list and whether the Add, Edit and Delete buttons can be used.
 * checkBoxTemp remembers the last item checkbox clicked, so its focus values can be reset when
 * another item is checked or the page navigates away. Each item's own switch button flips that
 * mapping's GestureSwitch and swaps its bound image for one loaded from the resources.
 */
using System.Windows;
using System.Windows.Controls;
using System.IO;
using System.Drawing;
using Gesture2Launch.Properties;
using System.Drawing.Imaging;
using System.Windows.Media.Imaging;

namespace Gesture2Launch
{
    /// <summary>
    /// Interaction logic for FirstPage.xaml
    /// </summary>
    public partial class FirstPage : System.Windows.Controls.Page
    {
        /// <summary>
        /// Static, so the model outlives this page. New FirstPage instances reuse it and fall back to
        /// MainWindow.allData only while it is still null.
        /// </summary>
        public static AllViewModel alldata
        {
            get;
            set;
        }
        /// <summary>
        /// Last checkbox clicked through Item_check_click; it stays null until the first such
        /// click, and Rm_btn_click and Edit_btn_click read it directly.
        /// </summary>
        CheckBox checkBoxTemp;

        public FirstPage()
        {
            this.InitializeComponent();
            // Runs before GestureHasActionList is counted below, so the large add icon is decided
            // after filtering.
            AllViewModel.FilterInvalidGestureMapping();
            
            // Only the first construction copies MainWindow.allData; later instances keep whatever
            // model is already stored.
            if (alldata == null)
            {
                alldata = MainWindow.allData;
            }
            
            this.DataContext = alldata;
            // When the global switch is on, the overlay is shown and Add is disabled, matching the
            // state globalSwitch sets.
            if (alldata.GlobalSwitch)
            {
                this.cover.Visibility = Visibility.Visible;
                this.AddButton.IsEnabled = false;
            }
            else
            {
                this.cover.Visibility = Visibility.Hidden;
                this.AddButton.IsEnabled = true;
            }
            // The large add icon shows only for an empty list: a count of 0 makes it Visible, and
            // a count of 3 hides it.
            int validRecordCount = AllViewModel.GestureHasActionList.Count;
            if(validRecordCount>0)
            {
                this.addIconLarge.Visibility = Visibility.Hidden;
            }
            else
            {
                this.addIconLarge.Visibility = Visibility.Visible;
            }
            
        }

        #region event handlers

        /// <summary>
        /// Global delete button, removes the selected gesture mappings.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Rm_btn_click(object sender, RoutedEventArgs e)
        {
            // The list is counted again after discarding, so removing the last mapping brings back
            // the large add icon.
            AllViewModel.DiscardSelectedGestureToAction();
            int validRecordCount = AllViewModel.GestureHasActionList.Count;
            if (validRecordCount > 0)
            {
                this.addIconLarge.Visibility = Visibility.Hidden;
            }
            else
            {
                this.addIconLarge.Visibility = Visibility.Visible;
            }
            
            this.DeleteButton.IsEnabled = false;
            // Edit is disabled only when the remembered checkbox is still checked.
            if (checkBoxTemp.IsChecked == true)
            {
                this.EditButton.IsEnabled = false;
            }

        }

        private void Edit_btn_click(object sender, RoutedEventArgs e)
        {
            // Edits the item behind the remembered checkbox, and returns without navigating if its
            // DataContext is not a GesturePattern.
            GesturePattern selectedPattern = checkBoxTemp.DataContext as GesturePattern;
            if (selectedPattern == null)
            {
                return;

            }
            else
            {
                // Any selection is cleared before leaving for Page3, which receives the gesture's
                // name.
                alldata.clearSelectedGessture();
                Page3 page3 = new Page3(selectedPattern.GestureName, false, 1);
                NavigationService.Navigate(page3);
                // After navigating, the remembered item gets back the same focus values that
                // Item_check_click gives a previously focused item.
                if (checkBoxTemp != null)
                {
                    GesturePattern patterns = checkBoxTemp.DataContext as GesturePattern;
                    if (patterns != null)
                    {

                        patterns.IsItemFocused = "#dcdddd";
                        patterns.IsItemFocusedBorder = "#dcdddd";
                    }
                }
               
            }
        }

        private void UsertipEnter(object sender, RoutedEventArgs e)
        {
        }

        private void About_click(object sender, RoutedEventArgs e)
        {
            // ShowDialog is modal and blocks this handler until the About window closes.
            AboutWindow_OEm aboutWindow_Oem = new AboutWindow_OEm();
            aboutWindow_Oem.ShowDialog();
            
        }

        private void Help_click(object sender, RoutedEventArgs e)
        {
            UserTipWindow helpWindow = new UserTipWindow();
            helpWindow.ShowDialog();
            
        }

        private void globalSwitch(object sender, RoutedEventArgs e)
        {            
            // Each click flips the flag. Turning it on covers the list, disables all three buttons
            // and clears the remembered item's focus values.
            alldata.GlobalSwitch = !alldata.GlobalSwitch;
            if (alldata.GlobalSwitch)
            {
                this.cover.Visibility = Visibility.Visible;
                this.DeleteButton.IsEnabled = false;
                this.EditButton.IsEnabled = false;
                this.AddButton.IsEnabled = false;
                if (checkBoxTemp != null)
                {
                    GesturePattern patterns = checkBoxTemp.DataContext as GesturePattern;
                    if (patterns != null)
                    {
                        patterns.IsItemFocused = "#dcdddd";
                        patterns.IsItemFocusedBorder = "#dcdddd";
                    }
                }
            }
            else
            {
                this.cover.Visibility = Visibility.Hidden;
                // With the switch off, Delete depends on the selection: 2 selected items enable it
                // and 0 disable it. Edit stays off until an item is checked again.
                int count = alldata.getItemSelectedCount();
                if (count > 0)
                {
                    this.DeleteButton.IsEnabled = true;
                }
                else
                {
                    this.DeleteButton.IsEnabled = false;
                }
                this.EditButton.IsEnabled = false;
                this.AddButton.IsEnabled = true;

            }

        }
        private void itemSwitch(object sender, RoutedEventArgs e)
        {
            // The sender must be a Button bound to a GesturePattern; otherwise the click is
            // ignored.
            Button itemLeftButton = sender as Button;
            if (itemLeftButton == null)
            {
                return;
            }
            GesturePattern itemSelected = itemLeftButton.DataContext as GesturePattern;
            if (itemSelected == null)
            {
                return;
            }
            Bitmap bmp = null;
            // The target value is captured before the flip. For example, GestureSwitch true gives
            // switchOn false, loads "button_off_off" and sets the flag false, so the check at 196
            // passes.
            bool switchOn = !itemSelected.GestureSwitch;
            if (itemSelected.GestureSwitch == true)
            {
                bmp = Properties.Resources.ResourceManager.GetObject("button_off_off") as Bitmap;
                itemSelected.GestureSwitch = false;
            }
            else
            {
                itemSelected.GestureSwitch = true;
                bmp = Properties.Resources.ResourceManager.GetObject("button_on_on") as Bitmap;               
            }

            if(itemSelected.GestureSwitch == switchOn)
            {
                // Saving the bitmap as PNG into a memory stream turns it into a WPF BitmapImage.
                // The bound image is replaced only when the switch took its new value.
                BitmapImage buttonImage = new BitmapImage();
                MemoryStream ms = new MemoryStream();
                // The bitmap is disposed once its PNG bytes are in the stream.
                bmp.Save(ms, ImageFormat.Png);
                bmp.Dispose();
                // The stream is rewound so BitmapImage reads it from the first byte rather than
                // from the end where Save left it.
                ms.Position = 0;
                buttonImage.BeginInit();
                buttonImage.StreamSource = ms;
                buttonImage.EndInit();

                itemSelected.ButtonImage = buttonImage;
            }


        }

        private void Edit_Item_Click(object sender, RoutedEventArgs e)
        {
            // Same steps as Edit_btn_click, but the pattern comes from the clicked checkbox
            // instead of the remembered one.
            CheckBox checkbox = sender as CheckBox;
            if (checkbox == null)
            {
                return;
            }

            else
            {
                GesturePattern selectedPattern = checkbox.DataContext as GesturePattern;
                if (selectedPattern == null)
                {
                    return;

                }
                else
                {
                    alldata.clearSelectedGessture();
                    Page3 page3 = new Page3(selectedPattern.GestureName, false, 1);
                    NavigationService.Navigate(page3);
                    if (checkBoxTemp != null)
                    {
                        GesturePattern patterns = checkBoxTemp.DataContext as GesturePattern;
                        if (patterns != null)
                        {

                            patterns.IsItemFocused = "#dcdddd";
                            patterns.IsItemFocusedBorder = "#dcdddd";
                        }
                    }
                    
                }
               
            }
        }

        /// <summary>
        /// Add item button
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Add_Click(object sender, RoutedEventArgs e)
        {
            // Clears the selection, navigates to SecondPage and resets the remembered item's focus
            // values, the same steps as addLargeIconClicked.
            alldata.clearSelectedGessture();
            SecondPage page2 = new SecondPage();
            NavigationService.Navigate(page2);
            if(checkBoxTemp!= null)
            {
                GesturePattern patterns = checkBoxTemp.DataContext as GesturePattern;
                if(patterns!=null)
                {
                    patterns.IsItemFocused = "#dcdddd";
                    patterns.IsItemFocusedBorder = "#dcdddd";
                }
            }
        }
       
        /// <summary>
        /// Item checkbox click,update enable of global remove button.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Item_check_click(object sender, RoutedEventArgs e)
        {
            // Delete follows the selection count from the model, while Edit is enabled on every
            // checkbox click, including a click that unchecks.
            int count = alldata.getItemSelectedCount();
            if (count > 0)
            {
                this.DeleteButton.IsEnabled = true;
            }
            else
            {
                this.DeleteButton.IsEnabled = false;
            }
            this.EditButton.IsEnabled = true;
            CheckBox checkBox = sender as CheckBox;
            GesturePattern patterns = checkBox.DataContext as GesturePattern;
           
            // The previously remembered item is reset before the clicked one is marked, so only
            // the latest clicked item holds the focused values.
            if (checkBoxTemp != null)
            {
                GesturePattern patterns2 = checkBoxTemp.DataContext as GesturePattern;
                if(patterns2!=null)
                {
                    
                    patterns2.IsItemFocused = "#dcdddd";
                    patterns2.IsItemFocusedBorder = "#dcdddd";
                }
            }

            patterns.IsItemFocused = "#bee6fd";
            patterns.IsItemFocusedBorder = "#3c7fb1";
            // Stored for Edit_btn_click, Rm_btn_click and the navigation handlers, which reset or
            // read this item later.
            this.checkBoxTemp = checkBox;



        }

        /// <summary>
        /// Handler for the large add icon shown on an empty list; it goes through the same
        /// clearing, navigation and reset as Add_Click.
        /// </summary>
        private void addLargeIconClicked(object sender, RoutedEventArgs e)
        {
            
            alldata.clearSelectedGessture();//clear previous selected gestures
            SecondPage page2 = new SecondPage();
            NavigationService.Navigate(page2);
            if (checkBoxTemp != null)
            {
                GesturePattern patterns = checkBoxTemp.DataContext as GesturePattern;
                if (patterns != null)
                {
                    patterns.IsItemFocused = "#dcdddd";
                    patterns.IsItemFocusedBorder = "#dcdddd";
                }
            }

        }

        private void Setting_click(object sender, RoutedEventArgs e)
        {
            // Opens the settings window modally; this page resumes only after the window closes.
            SettingWnd wnd = new SettingWnd();
            wnd.ShowDialog();
        }



        #endregion




    }
}
