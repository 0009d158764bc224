/*
 * A page where the user picks the action to bind to a gesture. It shows the gesture's icon and
 * lists applications and predefined system actions from the shared FirstPage.alldata model. The
 * user can search these lists, select one item and save it. selected_content_history and
 * selectAction track the selection, and Save stays disabled until a selection yields an
 * ActionInfo. Saving adds or replaces the gesture's action, as toAdd decides, and then goes back
 * to FirstPage, while Cancel goes back to the page named by pageFrom.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Navigation;
using System.IO;

using System.Drawing.Imaging;
using System.Windows.Interop;
using System.Collections.ObjectModel;


namespace Gesture2Launch
{
    /// <summary>
    /// Gesture Settings-Select Action;
    /// to edit an gesture's settings.
    /// or add an gesture, 
    /// or capture an gesture.
    /// </summary>
    public partial class Page3 : Page
    {

        /// <summary>
        /// Set by the caller, this button is unchecked whenever the page navigates away.
        /// </summary>
        public RadioButton buttonTmp;
        /// <summary>
        /// A value of 1 makes Cancel return to FirstPage and 2 to SecondPage; any other value,
        /// including the default -1, makes Cancel do nothing.
        /// </summary>
        public int pageFrom = -1;

        private string GestureName;
        private ActionInfo selectAction;
        /// <summary>
        /// When true, saving calls addGestureNameToAction; when false, it calls
        /// updateActionForGesture.
        /// </summary>
        private bool AddAction;

        /// <summary>
        /// The button that is currently selected and highlighted, or null when nothing is selected;
        /// the hover handlers leave its border alone.
        /// </summary>
        private Button selected_content_history;   

        //usage:
        // to edit an gesture's settings.
        // or add an gesture, 
        // or capture an gesture.
        public Page3()
        {
            FirstPage.alldata.initActionList();
            InitializeComponent();
            this.DataContext = FirstPage.alldata;
            Save.IsEnabled = false;
        }
        public Page3(string gesture, bool toAdd, int page)
        {
            FirstPage.alldata.initActionList();
            pageFrom = page;
            InitializeComponent();

            AddAction = toAdd;
            GestureName = gesture;

            //set icon
            System.Drawing.Bitmap bmpImage = null;
            // A gesture name of one character or fewer loads its icon from the embedded resources.
            // A longer name is read as a PNG file in AppData\Gesture2Launch\gestureIcon, which is
            // created if it is missing. For example, "circle" reads circle.png from that folder.
            if (gesture.Length > 1)
            {
                String basefolder = System.Environment.GetFolderPath(System.Environment.SpecialFolder.ApplicationData) + "\\Gesture2Launch\\gestureIcon";
                if (!Directory.Exists(basefolder))
                {
                    Directory.CreateDirectory(basefolder);
                }
                string path = (basefolder + "\\" + gesture + ".png");
                // The Bitmap constructor throws if the PNG file does not exist.
                bmpImage = new System.Drawing.Bitmap(path, false);
            }
            else
            {
                bmpImage = Gesture2Launch.Properties.Resources.ResourceManager.GetObject(gesture) as System.Drawing.Bitmap;
            }

            // The GDI+ bitmap is re-encoded as PNG in memory so it can be disposed right away,
            // which frees the file lock while WPF decodes the copy.
            MemoryStream strm = new MemoryStream();
            bmpImage.Save(strm, ImageFormat.Png);
            bmpImage.Dispose();
            // The stream must be rewound first; otherwise BitmapImage would start reading at its
            // end.
            strm.Position = 0;

            BitmapImage bi = new BitmapImage();
            bi.BeginInit();
            bi.StreamSource = strm;
            bi.EndInit();

            Gesture_Icon.Stretch = Stretch.Fill;
            Gesture_Icon.Source = bi;

            this.DataContext = FirstPage.alldata;
            Save.IsEnabled = false;
        }
        /// <summary>
        /// This constructor leaves GestureName and selectAction null, so Save here only navigates
        /// back.
        /// </summary>
        public Page3(string gesture, string action)
        {
            FirstPage.alldata.initActionList();
            InitializeComponent();
            this.DataContext = FirstPage.alldata;
            Save.IsEnabled = false;
        }


        /// <summary>
        /// Switching tabs clears the search text and the selection, so a button highlighted on the
        /// other tab cannot be saved.
        /// </summary>
        private void TabControl_SelectionChanged_1(object sender, SelectionChangedEventArgs e) {
            search_Bar.Text = "";
            //Clear Pre-Select
            if (selected_content_history != null) {
                selected_content_history.BorderBrush = Brushes.Transparent;
                selected_content_history = null;
            }
            Save.IsEnabled = false;
        }

        /// <summary>
        /// click it to return
        /// </summary>
        private void Cancel_Click(object sender, RoutedEventArgs e)
        {
            if (pageFrom != -1 && pageFrom == 1)
            {
                FirstPage nextpage = new FirstPage();
                NavigationService.Navigate(nextpage);
                if (buttonTmp != null)
                    buttonTmp.IsChecked = false;
            }
            else if (pageFrom != -1 && pageFrom == 2)
            {
                SecondPage nextpage2 = new SecondPage();
                NavigationService.Navigate(nextpage2);
                if (buttonTmp != null)
                    buttonTmp.IsChecked = false;
            }
        }
        //new set
        private void Save_Click(object sender, RoutedEventArgs e)
        {
            // Without both a gesture name and an ActionInfo, the model is left unchanged.
            if (GestureName != null && selectAction != null)
            {
                if (AddAction)
                {
                    ((AllViewModel)this.DataContext).addGestureNameToAction(GestureName, selectAction);
                }
                else
                {
                    ((AllViewModel)this.DataContext).updateActionForGesture(GestureName, selectAction);
                }

            }
            // Save always goes back to FirstPage, whatever pageFrom says; only Cancel honours
            // pageFrom.
            FirstPage nextpage = new FirstPage();
            NavigationService.Navigate(nextpage);
            if (buttonTmp != null)
                buttonTmp.IsChecked = false;
        }

        /// <summary>
        /// The About, Help and Setting handlers each open their window modally and return once it
        /// closes.
        /// </summary>
        private void About_click(object sender, RoutedEventArgs e)
        {
            AboutWindow_OEm aboutwindow = new AboutWindow_OEm();
            aboutwindow.ShowDialog();
        }

        private void Help_click(object sender, RoutedEventArgs e)
        {
            UserTipWindow helpwindow = new UserTipWindow();
            helpwindow.ShowDialog();
        }

        /// <summary>
        /// Selects a button like ActionItem_Click does, but with a different highlight colour and
        /// without the basic-build lock check. Clicking the current selection again does nothing.
        /// </summary>
        private void Page3_AppContent_MouseDown(object sender, MouseButtonEventArgs e)
        {
            var obj = sender as Button;
            if (obj == null || obj == selected_content_history)
                return;



            if (!Save.IsEnabled)
                Save.IsEnabled = true;

            obj.BorderBrush = new SolidColorBrush(Color.FromRgb(219, 86, 45));

            if (selected_content_history != null) {
                selected_content_history.BorderBrush = Brushes.Transparent;
            }

            selectAction = obj.DataContext as ActionInfo;

            selected_content_history = obj;

            // A button whose DataContext is not an ActionInfo stays highlighted and remembered,
            // but Save stays disabled.
            if (selectAction == null)
                Save.IsEnabled = false;
        }

        /// <summary>
        /// The grey hover highlight skips the selected button so its selection border survives;
        /// sender must be a Button.
        /// </summary>
        private void Border_MouseEnter_1(object sender, MouseEventArgs e)
        {
            var obj = sender as Button;
            if (obj != selected_content_history)
            {
                obj.BorderBrush = new SolidColorBrush(Color.FromRgb(205, 205, 205));
            }
        }

        /// <summary>
        /// Leaving makes the border transparent again, except on the selected button.
        /// </summary>
        private void Border_MouseLeave_1(object sender, MouseEventArgs e) {
            var obj = sender as Button;
            if (obj != selected_content_history) {
                obj.BorderBrush = Brushes.Transparent;
            }
        }

        private void ActionItem_Click(object sender, RoutedEventArgs e)
        {

            var obj = sender as Button;
            if (obj == null || obj == selected_content_history)
                return;


            obj.BorderBrush = new SolidColorBrush(Color.FromRgb(60, 127, 177));

            if (selected_content_history != null) {
                selected_content_history.BorderBrush = Brushes.Transparent;
            }

            selectAction = obj.DataContext as ActionInfo;

            if (!Save.IsEnabled)
                Save.IsEnabled = true;

            // In basic builds, an action whose ActionName is in locked_system_actions is
            // deselected and Save is disabled. Even so, the button still becomes
            // selected_content_history and keeps its highlight after the prompt closes.
            if(App.is_Basic&&selectAction != null&&AllViewModel.locked_system_actions !=null&& AllViewModel.locked_system_actions.Contains(selectAction.ActionName)) {
                //not allow to select these action, throw exception window to prompt user to buy it.
                //and re-select an action
                selectAction = null;
                Save.IsEnabled = false;

                String warning_text = Application.Current.FindResource("MoreSysCmdPrompt").ToString();
                NoteWindow warningWindow = new NoteWindow(warning_text);
                warningWindow.ShowDialog();
            }

            selected_content_history = obj;

            if (selectAction == null)
                Save.IsEnabled = false;
        }

        /// <summary>
        /// Rebuilds dest as one "Search Results" group holding each action in src whose Description
        /// starts with text, ignoring case in the current culture. For "no", both "Notepad" and
        /// "NOTES" match but "Piano" does not. dest is cleared first, so results never pile up
        /// across searches, and a search with no matches still adds one empty group.
        /// </summary>
        private void searchApp(String text, ObservableCollection<ProgramGroup> src, ObservableCollection<ProgramGroup> dest) {
            dest.Clear();
            ProgramGroup tmpgroup = new ProgramGroup("Search Results");
            foreach (var g in src) {
                foreach (var action in g.Group) {
                    if (action.Description.StartsWith(text, StringComparison.CurrentCultureIgnoreCase)) {
                        tmpgroup.Group.Add(action);
                    }
                }
            }
            dest.Add(tmpgroup);
        }
        /// <summary>
        /// Any search clears the selection and disables Save, and e.Source must be a SearchTextBox.
        /// Empty text restores both full lists. Otherwise only the active tab is filtered: index 0
        /// for applications, 1 for system commands. Its results go into the shared AppSearchResult
        /// collection and are shown there, while the other tab keeps its current ItemsSource.
        /// </summary>
        private void SearchTextBox_Search_1(object sender, RoutedEventArgs e) {
            Save.IsEnabled = false;
            UIControls.SearchTextBox searchbox = e.Source as UIControls.SearchTextBox;
            String search_text = searchbox.Text;

            if (selected_content_history != null) {
                selected_content_history.BorderBrush = Brushes.Transparent;
                selected_content_history = null;
            }

            if (search_text == null || search_text.Length == 0) {
                APP_View.ItemsSource = AllViewModel.ApplicationGroupList;
                SYSTEM_CMD_VIEW.ItemsSource = AllViewModel.PreDefinedActionList;
            } else {
                ObservableCollection<ProgramGroup> src = null;
                ItemsControl dest = null;
                int selectedindex = AppTabControl.SelectedIndex;
                if (selectedindex == 0) {
                    src = AllViewModel.ApplicationGroupList;
                    dest = APP_View;
                } else if (selectedindex == 1) {
                    src = AllViewModel.PreDefinedActionList;
                    dest = SYSTEM_CMD_VIEW;
                }

                if (src != null)
                    searchApp(search_text, src, AllViewModel.AppSearchResult);
                if (dest != null)
                    dest.ItemsSource = AllViewModel.AppSearchResult;
            }
        }
         
        /// <summary>
        /// Spreads the spare width evenly over 200-pixel columns. At 650 pixels, 3 items fit and
        /// the 50 spare pixels give each an ItemWidth of about 216.67. Below 200 pixels the handler
        /// returns early, so it never divides by a zero count.
        /// </summary>
        private void WrapPanel_SizeChanged_1(object sender, SizeChangedEventArgs e)
        {
            var obj = e.Source as WrapPanel;

            var totalWidth = obj.ActualWidth;

            var imageWidth = 200;
            var itemcount = ((int)totalWidth) / imageWidth;
            if (itemcount == 0)
                return;
            var remainSpace = totalWidth - itemcount * imageWidth;
            obj.ItemWidth = imageWidth + remainSpace / itemcount;
        }

        private void Setting_click(object sender, RoutedEventArgs e)
        {
            SettingWnd setWindow = new SettingWnd();
            setWindow.ShowDialog();
        }
    }
}
