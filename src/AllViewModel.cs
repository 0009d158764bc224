/*
 * Builds and holds the WPF view model for gesture-to-action bindings, with most state kept in
 * static collections shared across the app. The constructor loads the available actions, reads the
 * global switch from the NativeCodeManager, and then sorts every known gesture into bound, unused
 * single-character or unused multi-character lists. The bind, update and discard methods move
 * GesturePattern objects between these lists and push changes to the native side. Notification
 * preferences are stored in the current user's registry.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Windows.Controls;
using System.Windows.Media;
using System.Runtime.CompilerServices;
using Microsoft.Win32;
using System.Windows.Media.Imaging;
using System.Windows;


namespace Gesture2Launch
{
    public class AllViewModel : INotifyPropertyChanged
    {
        /// <summary>
        /// Shared toggle images, decoded once by initBtnSource and reused by every instance and by
        /// the GlobalSwitch setter.
        /// </summary>
        public static ImageSource btn_on = null;
        public static ImageSource btn_off = null;
        private bool _needNotify = true;

        public bool NeedNotify
        {
            get { return _needNotify; }
            set { _needNotify = value; }
        }

        public enum COMMAND
        {
            GETLIST = 0,
            GETDATASUCCESS = 1,
            SETGESTURESWITCH = 2,
            SETGESTURETOACTION = 3,
            GLOBALSWITCH = 4,
            GETALLGESTURE = 5,
            CLEANGESTURE = 6
        };

        /// <summary>
        /// Static, so the static helpers below can reach native code. Each new AllViewModel
        /// replaces it, together with all the static collections.
        /// </summary>
        private static NativeCodeManager nm;

        public static ObservableCollection<GesturePattern> GestureHasActionList { get; set; }
        public static ObservableCollection<GesturePattern> GestureUnusedList { get; set; }
        public static ObservableCollection<GesturePattern> GestureUnusedList_customize { get; set; }
        public static ObservableCollection<ProgramGroup> ApplicationGroupList { get; set; }
        public static ObservableCollection<ProgramGroup> PreDefinedActionList { get; set; }
        public static ObservableCollection<ProgramGroup> AppSearchResult { get; set; }
        public static Dictionary<string, string> ActionNameMap { set; get; }
        public static List<String> locked_system_actions { set; get; }

        /// <summary>
        /// Cached copy of the native global switch, set in the constructor and then only after the
        /// native call succeeds.
        /// </summary>
        bool _globalSwitch;
        ImageSource _globalbuttonImage = null;

        /// <summary>
        /// The order matters: the action list is built before the gesture list because gesture
        /// display names are looked up in ActionNameMap, and _globalSwitch is read first because
        /// each GesturePattern receives !GlobalSwitch.
        /// </summary>
        public AllViewModel()
        {
            nm = new NativeCodeManager();
            GestureHasActionList = new ObservableCollection<GesturePattern>();
            GestureUnusedList = new ObservableCollection<GesturePattern>();
            GestureUnusedList_customize = new ObservableCollection<GesturePattern>();
            AppSearchResult = new ObservableCollection<ProgramGroup>();
            ApplicationGroupList = new ObservableCollection<ProgramGroup>();
            PreDefinedActionList = new ObservableCollection<ProgramGroup>();
            locked_system_actions = new List<string>(10);
            ActionNameMap = new Dictionary<string, string>(200);
            initBtnSource();
            initActionList();
            //初始化全局开关状态
            _globalSwitch = nm.getGlobalSwitchVal();
            initializeGesturePatternList();
            try
            {
                // When the switch is false the image is btn_on, and when it is true the image is
                // btn_off, the same mapping the GlobalSwitch setter uses.
                if (!_globalSwitch)
                {
                    _globalbuttonImage = btn_on;
                }
                else
                {
                    _globalbuttonImage = btn_off;
                }
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Converts each GDI+ resource bitmap into a WPF BitmapImage by saving it as PNG into a
        /// MemoryStream and loading that stream.
        /// </summary>
        private void initBtnSource()
        {     //read image source
            System.Drawing.Bitmap bitmap_tmp = null;
            BitmapImage btn_on_tmp = new BitmapImage();
            bitmap_tmp = Gesture2Launch.Properties.Resources.button_on_on as System.Drawing.Bitmap;
            MemoryStream ms_tmp = new MemoryStream();
            bitmap_tmp.Save(ms_tmp, System.Drawing.Imaging.ImageFormat.Png);
            bitmap_tmp.Dispose();
            // The stream must be rewound after Save, or BitmapImage would start reading at the end
            // and find no image data.
            ms_tmp.Position = 0;
            btn_on_tmp.BeginInit();
            btn_on_tmp.StreamSource = ms_tmp;
            btn_on_tmp.EndInit();
            btn_on = btn_on_tmp;

            btn_on_tmp = new BitmapImage();
            bitmap_tmp = Gesture2Launch.Properties.Resources.button_off_off as System.Drawing.Bitmap;
            ms_tmp = new MemoryStream();
            bitmap_tmp.Save(ms_tmp, System.Drawing.Imaging.ImageFormat.Png);
            bitmap_tmp.Dispose();
            ms_tmp.Position = 0;
            btn_on_tmp.BeginInit();
            btn_on_tmp.StreamSource = ms_tmp;
            btn_on_tmp.EndInit();
            btn_off = btn_on_tmp;
        }

        public static NativeCodeManager getNM()
        {
            return nm;
        }

        /// <summary>
        /// Unbinds every bound gesture whose ActionKey is not a key in ActionNameMap. Gestures
        /// bound to predefined actions keep a null ActionKey, so they are never removed here.
        /// </summary>
        public static void FilterInvalidGestureMapping()
        {
            if (GestureHasActionList != null)
            {
                // The matches are collected first because DiscardOneGestureToAction removes from
                // GestureHasActionList, which cannot be changed while it is being enumerated.
                List<GesturePattern> invalidGestures = new List<GesturePattern>();
                foreach (GesturePattern gp in GestureHasActionList)
                {
                    if (gp.ActionKey != null && !ActionNameMap.ContainsKey(gp.ActionKey))
                    {
                        invalidGestures.Add(gp);
                    }
                }
                foreach (GesturePattern gp in invalidGestures)
                {
                    DiscardOneGestureToAction(gp);
                }
            }
        }

        /// <summary>
        /// The setter asks native code first. If that call fails, the field and the image stay as
        /// they are and no change notification is raised.
        /// </summary>
        public bool GlobalSwitch
        {
            get
            {
                return _globalSwitch;
            }
            set
            {
                bool ret = setGlobalSwitch(value);
                if (ret)
                {
                    _globalSwitch = value;
                    if (!_globalSwitch)
                    {
                        GlobalButtonImage = btn_on;
                    }
                    else
                    {
                        GlobalButtonImage = btn_off;
                    }
                    OnPropertyChanged("GlobalSwitch");
                }
            }
        }

        public ImageSource GlobalButtonImage
        {
            set
            {
                _globalbuttonImage = value;
                OnPropertyChanged("GlobalButtonImage");
            }
            get
            {
                return _globalbuttonImage;
            }
        }

        /// <summary>
        /// Counts enabled gestures only in GestureHasActionList, so unused gestures never count
        /// toward the total.
        /// </summary>
        public static int EnabledGestureCount()
        {
            int enableCount = 0;
            foreach (GesturePattern elem in GestureHasActionList)
            {
                if (elem.GestureSwitch)
                {
                    enableCount++;
                }
            }
            return enableCount;
        }

        //检查通知开关配置
        public static bool checkNeedNotify()
        {
            // CreateSubKey opens the key, or creates it if it is missing. A missing value defaults
            // to "1", so notifications are on until setNeedNotify(false) stores "0". Any other
            // stored string reads as false.
            RegistryKey settingsKey = Registry.CurrentUser.CreateSubKey(@"Software\Gesture2Launch");
            string need_notify = settingsKey.GetValue("NotifyConfig", "1").ToString();
            settingsKey.Dispose();
            return need_notify.Equals("1");
        }

        //设置通知开关配置
        public static void setNeedNotify(bool need)
        {
            RegistryKey settingsKey = Registry.CurrentUser.CreateSubKey(@"Software\Gesture2Launch");
            settingsKey.SetValue("NotifyConfig", need ? "1" : "0");
            settingsKey.Dispose();
        }

        //Inotify相关代码
        #region Inotify接口的定义
        public event PropertyChangedEventHandler PropertyChanged;
        protected void OnPropertyChanged(string strPropertyName)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(strPropertyName));
            }
        }
        #endregion

        /// <summary>
        /// Rebuilds the action catalogue from scratch: Windows Store apps as the first group, then
        /// Start Menu shortcuts, then predefined system commands in a separate list.
        /// </summary>
        public void initActionList()
        {
            ApplicationGroupList.Clear();
            PreDefinedActionList.Clear();
            ActionNameMap.Clear();
            //add metro apps
            uint[] metro_apps = nm.getMetroKeyArrary();
            // FindResource throws if the key is missing from the application resources, so the
            // constructor depends on these resource keys existing.
            string metro_groupName = Application.Current.FindResource("Windows_store_app_groupName").ToString();
            ProgramGroup metroProgramGroup = new ProgramGroup(metro_groupName);
            foreach (uint key in metro_apps)
            {
                ActionInfo p = nm.getMetroAppInfo(key, metro_groupName);
                // Apps for which native code returns null are skipped, so the group can hold fewer
                // entries than metro_apps.
                if (p != null)
                {
                    metroProgramGroup.Group.Add(p);
                }
            }
            ApplicationGroupList.Add(metroProgramGroup);
            //add regular applications from the start menu
            {
                // The same set is passed to both traversals and to addTopFolderItems, so each
                // later call sees what the earlier calls recorded.
                HashSet<string> vis = new HashSet<string>();
                StartMenuLinkCollector.traversalDir(StartMenuLinkCollector.ALL_USER_PROGRAM_PATH, ApplicationGroupList, vis);
                StartMenuLinkCollector.traversalDir(StartMenuLinkCollector.CUR_USER_PROGRAM_PATH, ApplicationGroupList, vis);
                StartMenuLinkCollector.addTopFolderItems(ApplicationGroupList, vis);

                //add predefined actions
                initPredefinedAction(PreDefinedActionList);
            }
        }

        /// <summary>
        /// Each action name also serves as the resource key for its displayed description. The
        /// entries get the Predifined_App type and no paths.
        /// </summary>
        private void initPredefinedAction(ObservableCollection<ProgramGroup> PreDefinedActionList)
        {
            string predefinedActionGroupName = Application.Current.FindResource("SystemComand_groupName").ToString();
            ProgramGroup ActionGroup = new ProgramGroup(predefinedActionGroupName);
            HashSet<string> predefinedActionNames = getPredefinedActionNameList();
            foreach (string actionName in predefinedActionNames)
            {
                string actionDesName = Application.Current.FindResource(actionName).ToString();
                ActionGroup.Group.Add(new ActionInfo(
                    actionName, actionDesName, ActionInfo.ActionTYpe.Predifined_App, predefinedActionGroupName, null, null));
            }
            PreDefinedActionList.Add(ActionGroup);
        }

        /// <summary>
        /// Besides returning the names, this fills locked_system_actions in basic mode. It appends
        /// without clearing the list first.
        /// </summary>
        private HashSet<string> getPredefinedActionNameList()
        {
            HashSet<string> predefinedActionNames = new HashSet<string>();
            predefinedActionNames.Add("MUTE_KEY");
            predefinedActionNames.Add("WIFISWITCH");
            predefinedActionNames.Add("TURNOFFMONITOR");
            predefinedActionNames.Add("POWEROFF");
            predefinedActionNames.Add("REBOOT");
            predefinedActionNames.Add("LOGOFF");
            predefinedActionNames.Add("LOCKSCREEN");
            predefinedActionNames.Add("SELECT_ALL");
            predefinedActionNames.Add("CTRL_C");
            predefinedActionNames.Add("CTRL_V");
            predefinedActionNames.Add("CTRL_X");
            predefinedActionNames.Add("DELECT_SELECTED_ITEM");
            predefinedActionNames.Add("UNDO");
            predefinedActionNames.Add("REDO");
            predefinedActionNames.Add("EMPTYRECYLEBIN");
            predefinedActionNames.Add("PRSCRN");
            predefinedActionNames.Add("CLOSE_APP");
            predefinedActionNames.Add("MIN_WND");
            predefinedActionNames.Add("SEARCH_APP");
            predefinedActionNames.Add("SEARCH_FILE");
            predefinedActionNames.Add("SEARCH_SYS_SETTING");
            predefinedActionNames.Add("OPEN_SECOND_SCRN_SETTING");
            predefinedActionNames.Add("PREV_KEY");
            predefinedActionNames.Add("NEXT_KEY");
            predefinedActionNames.Add("STOP_KEY");
            predefinedActionNames.Add("STOPMEDIAPLAY");

            //locked actions list init
            if (App.is_Basic)
            {
                locked_system_actions.Add("CLOSE_APP");
                locked_system_actions.Add("MIN_WND");
                locked_system_actions.Add("OPEN_SECOND_SCRN_SETTING");
                locked_system_actions.Add("SELECT_ALL");
                locked_system_actions.Add("DELECT_SELECTED_ITEM");
                locked_system_actions.Add("UNDO");
                locked_system_actions.Add("REDO");
                locked_system_actions.Add("POWEROFF");
                locked_system_actions.Add("LOCKSCREEN");
                locked_system_actions.Add("WIFISWITCH");
                locked_system_actions.Add("STOPMEDIAPLAY");
                locked_system_actions.Add("TURNOFFMONITOR");
            }
            return predefinedActionNames;
        }

        /// <summary>
        /// Native code reports each gesture's action as a string, and "NULL" means unbound. A bound
        /// gesture goes to GestureHasActionList. An unbound name longer than one character goes to
        /// the customize list, and a single character goes to GestureUnusedList.
        /// </summary>
        private void initializeGesturePatternList()
        {
            GestureHasActionList.Clear();
            GestureUnusedList.Clear();
            GestureUnusedList_customize.Clear();
            string[] gestureNameList = nm.getGestureNameList();
            foreach (string gestureName in gestureNameList)
            {
                string gestureAction = nm.getAction(gestureName);
                // Falls back to the raw action string when ActionNameMap has no entry for it.
                string gestureActionDisplayName = gestureAction;
                if (AllViewModel.ActionNameMap.ContainsKey(gestureAction))
                {
                    gestureActionDisplayName = AllViewModel.ActionNameMap[gestureAction];
                }
                //获取手势对应开关
                bool gestureSwitch = nm.getGestureSwitchVal(gestureName);
                if (string.Compare(gestureAction, "NULL") != 0)
                {
                    GestureHasActionList.Add(new GesturePattern(gestureName, gestureActionDisplayName, gestureAction, gestureSwitch, !GlobalSwitch));
                }
                else
                {
                    if (gestureName.Length > 1)
                    {
                        GestureUnusedList_customize.Add(new GesturePattern(gestureName, gestureActionDisplayName, null, gestureSwitch, !GlobalSwitch));
                    }
                    else
                    {
                        GestureUnusedList.Add(new GesturePattern(gestureName, gestureActionDisplayName, null, gestureSwitch, !GlobalSwitch));
                    }
                }
            }
        }

        /// <summary>
        /// Adds a new multi-character gesture as unbound and switched off. Nothing is sent to
        /// native code here.
        /// </summary>
        public static void addToGesturePatternList(string gestureName)
        {
            GestureUnusedList_customize.Add(new GesturePattern(gestureName, null, null, false, false));
        }

        /// <summary>
        /// Also deletes the gesture on the native side, but only if it was found in the customize
        /// list.
        /// </summary>
        public static void removeGestureInPatternList(string gestureName)
        {
            foreach (GesturePattern gp in GestureUnusedList_customize)
            {
                if (string.Compare(gp.GestureName, gestureName) == 0)
                {
                    GestureUnusedList_customize.Remove(gp);
                    AllViewModel.getNM().RemoveUserGesture(gestureName);
                    // Returning right after Remove is required: continuing the foreach over a
                    // changed collection would throw InvalidOperationException.
                    return;
                }
            }
        }

        /// <summary>
        /// Moves an unused gesture into the bound list and writes the binding to native code. It
        /// returns false for the "NULL" action or when the gesture is not in the matching unused
        /// list. The list is chosen by name length, the same rule used when the lists were built.
        /// </summary>
        public bool addGestureNameToAction(string gestureName, ActionInfo Action)
        {
            if (string.Compare(Action.ActionName, "NULL") == 0)
            {
                return false;
            }
            ObservableCollection<GesturePattern> p = null;
            if (gestureName.Length > 1)
            {
                p = GestureUnusedList_customize;
            }
            else
            {
                p = GestureUnusedList;
            }
            foreach (GesturePattern gp in p)
            {
                if (string.Compare(gp.GestureName, gestureName) == 0)
                {
                    //unused gesture bind action
                    gp.ActionDisplayName = Action.Description;
                    // ActionKey stays null for predefined actions and is set only for custom ones,
                    // which are also registered natively with their ExecutePath.
                    gp.ActionKey = null;
                    AllViewModel.getNM().setGestureToAction(gestureName, Action.ActionName);
                    if (Action.ActionType != ActionInfo.ActionTYpe.Predifined_App)
                    {
                        gp.ActionKey = Action.ActionName;
                        nm.addCustomAction(Action.ActionName, Action.ExecutePath);
                    }
                    if (App.is_Basic)
                    {
                        // The count is taken before gp joins the bound list. With four gestures
                        // already enabled, the new one is switched on and becomes the fifth. With
                        // five or more, it is added switched off.
                        if (AllViewModel.EnabledGestureCount() > 4)
                        {
                            gp.GestureSwitch = false;
                        }
                        else
                        {
                            gp.GestureSwitch = true;
                        }
                    }
                    else
                    {
                        gp.GestureSwitch = true;
                    }
                    gp.IsSelected = false;
                    gp.IsEnabled = true;
                    // Resets the item's focus colour and border strings to the same values
                    // DiscardOneGestureToAction uses.
                    gp.IsItemFocused = "#dcdddd";
                    gp.IsItemFocusedBorder = "#dcdddd";
                    GestureHasActionList.Add(gp);
                    // As in removeGestureInPatternList, the method returns right after Remove so
                    // the enumeration does not continue over the changed collection.
                    p.Remove(gp);
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Rebinds an already bound gesture in place without moving it between lists. Nothing
        /// happens if the name is not in GestureHasActionList.
        /// </summary>
        public void updateActionForGesture(string GestureName, ActionInfo Action)
        {
            foreach (GesturePattern gp in GestureHasActionList)
            {
                if (string.Compare(gp.GestureName, GestureName) == 0)
                {
                    gp.ActionDisplayName = Action.Description;
                    gp.ActionKey = null;
                    // Goes through the static wrapper, which skips the native call when nm is
                    // null.
                    setGestureToAction(GestureName, Action.ActionName);
                    if (Action.ActionType != ActionInfo.ActionTYpe.Predifined_App)
                    {
                        gp.ActionKey = Action.ActionName;
                        nm.addCustomAction(Action.ActionName, Action.ExecutePath);
                    }
                    break;
                }
            }
        }

        /// <summary>
        /// Collects the selected items before discarding them because each discard removes an item
        /// from GestureHasActionList.
        /// </summary>
        public static void DiscardSelectedGestureToAction()
        {
            List<GesturePattern> invalidGestures = new List<GesturePattern>();
            foreach (GesturePattern item in GestureHasActionList)
            {
                if (item.IsSelected)
                {
                    invalidGestures.Add(item);
                }
            }
            foreach (GesturePattern item in invalidGestures)
            {
                DiscardOneGestureToAction(item);
            }
        }

        public void clearSelectedGessture()
        {
            foreach (GesturePattern item in GestureHasActionList)
            {
                item.IsSelected = false;
            }
        }

        public int getItemSelectedCount()
        {
            int selectedCount = 0;
            foreach (GesturePattern item in GestureHasActionList)
            {
                if (item.IsSelected)
                {
                    selectedCount++;
                }
            }
            return selectedCount;
        }

        /// <summary>
        /// Resets the display state and moves the item back to the unused list that matches its
        /// name length. It changes only managed state, leaves ActionKey and GestureSwitch
        /// untouched, and always returns true.
        /// </summary>
        public static bool DiscardOneGestureToAction(GesturePattern item)
        {
            item.IsEnabled = true;
            item.IsItemFocused = "#dcdddd";
            item.IsItemFocusedBorder = "#dcdddd";
            item.ActionDisplayName = "NULL";
            if (item.GestureName.Length > 1)
            {
                GestureUnusedList_customize.Add(item);
            }
            else
            {
                GestureUnusedList.Add(item);
            }
            GestureHasActionList.Remove(item);
            return true;
        }

        private bool setGlobalSwitch(bool new_val)
        {
            return nm.setGlobalSwitchVal(new_val);
        }

        /// <summary>
        /// Returns false without calling native code when no NativeCodeManager has been created
        /// yet.
        /// </summary>
        public static bool SetGestureSwitch(string geaturenName, bool new_val)
        {
            return (nm != null) && (nm.setGestureSwitchVal(geaturenName, new_val));
        }

        public static bool setGestureToAction(string gestureName, string actionName)
        {
            return (nm != null) && (nm.setGestureToAction(gestureName, actionName));
        }
    }
}
