/*
 * Describes one launchable action for the UI lists. The constructor builds a key prefixed by the
 * action type and records key-to-display-name in AllViewModel.ActionNameMap when that map exists.
 * The Icon getter loads a bitmap from the application resources for predefined actions, or when no
 * icon was given. IsSelected raises PropertyChanged so that bound views update.
 */
using Gesture2Launch.Properties;
using System;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace Gesture2Launch
{
    public class ActionInfo: INotifyPropertyChanged
    {
        private string _actionName;
        private string _groupName;
        private string _executePath;
        private ActionTYpe _actionType;
        private string _description;
        private ImageSource _icon;
        private Boolean _isSelected;
        /// <summary>
        /// The key depends on the type. For example, Metro_APP with key "Calc" becomes
        /// "METRO:\Calc", Desktop_App gives "DESKTOP:\Calc", and Predifined_App keeps "Calc"
        /// unchanged. This prefixed key is both the ActionName and the resource name the Icon
        /// getter looks up.
        /// </summary>
        public ActionInfo(string actionKeyName, string displayName, ActionTYpe actionType, string groupName,string executePath, ImageSource icon)
        {
            _actionType = actionType;
            _icon = icon;
            _executePath = executePath;
            _groupName = groupName;
            _description = displayName;

            if (actionType == ActionInfo.ActionTYpe.Metro_APP)
            {
                _actionName = "METRO:\\" + actionKeyName; //   for UWP  Store Apps
            }
            else if (actionType == ActionInfo.ActionTYpe.Desktop_App)
            {
                _actionName = "DESKTOP:\\" + actionKeyName ; //   for Current Desktop Apps
            }
            else
                _actionName = actionKeyName; // for built-in actions 
            
                // The key is recorded only when the shared map already exists, so an action built
                // before the map is created is never registered there.
                if (AllViewModel.ActionNameMap != null)
                {
                    AllViewModel.ActionNameMap.Add(_actionName, displayName);
                }
            
        }

        public string ActionName { get { return _actionName; } }

        public string GroupName { get { return _groupName; } }

        public string ExecutePath { get { return _executePath; } }

        public ActionTYpe ActionType { get { return _actionType; } }

        /// <summary>
        /// With no display name, the prefixed key is shown instead, for example "DESKTOP:\Calc".
        /// </summary>
        public string Description { get {
                if (_description == null)
                {
                    return _actionName;
                }
                else
                    return _description;
            } }
        public bool IsSelected
        {
            get { return _isSelected; }
            // Raises the notification on every set, even when the value does not change.
            set
            {
                _isSelected = value;
                OnPropertyChanged("IsSelected");
            }
        }
        public event PropertyChangedEventHandler PropertyChanged;

        protected void OnPropertyChanged(string strPropertyName)
        {
            var handler = PropertyChanged;
            if (handler != null)
            {
                handler(this, new PropertyChangedEventArgs(strPropertyName));
            }
        }


        public ImageSource Icon
        {
            get
            {
                // Predifined_App icons are rebuilt from resources on every read and ignore the
                // cached value. Other types are loaded only while no icon is held.
                if (_icon == null ||( ActionType == Gesture2Launch.ActionInfo.ActionTYpe.Predifined_App))
                {
                    BitmapImage actionImgSrc = new BitmapImage();
                    string resUri = ActionName;
                    // In the basic edition, locked system actions use the resource named
                    // ActionName + "_Lock" instead of the normal image.
                    if (App.is_Basic == true && AllViewModel.locked_system_actions != null && AllViewModel.locked_system_actions.Contains(ActionName))
                    {
                        resUri = ActionName + "_Lock";
                    }
                    // Any failure while loading is swallowed, including a missing resource. An
                    // empty BitmapImage is then cached and returned.
                    try
                    {
                        System.Drawing.Bitmap t = Properties.Resources.ResourceManager.GetObject(resUri) as System.Drawing.Bitmap;
                        // The System.Drawing bitmap is re-encoded to PNG in memory. The stream is
                        // rewound to position 0 so that the WPF decoder reads from the start
                        // rather than from the end of the written data.
                        MemoryStream stream2 = new MemoryStream();
                        t.Save(stream2, System.Drawing.Imaging.ImageFormat.Png);
                        t.Dispose();
                        stream2.Position = 0;
                        actionImgSrc.BeginInit();
                        actionImgSrc.StreamSource = stream2;
                        actionImgSrc.EndInit();
                    }
                    catch (System.Exception)
                    {

                    }
                   _icon = actionImgSrc;

                }
                return _icon;
            }
        }
        public enum ActionTYpe
        {
            Metro_APP,
            Desktop_App,
            Predifined_App
        }
    }
}
