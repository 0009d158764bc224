/*
 * Holds one gesture entry as a WPF data-binding item: the gesture's name, the action it launches,
 * its on/off switch, its focus colours and its selection state. Setters raise PropertyChanged so
 * that bound controls refresh. The constructor loads the gesture's icon and picks the switch
 * image. Names longer than one character load the icon from a PNG under the user's
 * application-data folder, and other names load it from embedded resources. Toggling the switch
 * goes through AllViewModel, which must accept the change before this object updates.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Windows.Media.Imaging;
using System.ComponentModel;
using System.Windows;
using System.Windows.Media;

namespace Gesture2Launch
{
    public class GesturePattern : INotifyPropertyChanged
    {
        private string _gestureName = "";
        private string _actionName = "";
        private string _actionKey;
        private bool _GestureSwitch = true;
        private bool _isSelected = false;
        private bool _isEnabled = true;
        /// <summary>
        /// Focus fill and border are hex colour strings, and both start at the same value.
        /// </summary>
        private string _isItemFocused = "#dcdddd";
        private string _isItemFocusedBorder = "#dcdddd";

        private BitmapImage _icon;
        private ImageSource _buttonImage;

        #region Ctor

        public GesturePattern(string gestureName, string ActionName, string action_key, bool gestureSwitch, bool isEnabled = true)
        {
            _gestureName = gestureName;
            _actionName = ActionName;
            _GestureSwitch = gestureSwitch;
            _isEnabled = isEnabled;
            _isItemFocused = "#dcdddd";
            _isItemFocusedBorder = "#dcdddd";
            _actionKey = action_key;
            _icon = new BitmapImage();
            // If anything fails here, such as a missing PNG or a resource that is not a Bitmap
            // (which leaves icon null), Icon stays the uninitialised BitmapImage created above.
            try
            {
                Bitmap icon = null;
                // Example: a name like "circle" loads gestureIcon\circle.png, while a
                // one-character name such as "L" is looked up in the embedded resources. The
                // folder is created if it is absent, but a missing file still makes the Bitmap
                // constructor throw.
                if (_gestureName.Length > 1)
                {
                    string iconDir = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData) + @"\Gesture2Launch\gestureIcon";
                    if (!Directory.Exists(iconDir))
                    {
                        Directory.CreateDirectory(iconDir);
                    }
                    string path = iconDir + @"\" + _gestureName + ".png";
                    icon = new Bitmap(path, false);
                }
                else
                {
                    icon = (Gesture2Launch.Properties.Resources.ResourceManager.GetObject(gestureName) as Bitmap);
                }
                // Re-encoding into a MemoryStream lets the GDI+ Bitmap be disposed at once, which
                // releases the source file. Position must be reset to 0 because Save leaves it at
                // the end. With OnLoad, the image is fully decoded during EndInit.
                MemoryStream ms = new MemoryStream();
                icon.Save(ms, ImageFormat.Png);
                icon.Dispose();
                ms.Position = 0;
                _icon.BeginInit();
                _icon.StreamSource = ms;
                _icon.CacheOption = BitmapCacheOption.OnLoad;
                _icon.EndInit();
            }
            catch (Exception)
            {
            }
            // This is guarded separately, so a failure reading the shared switch images does not
            // undo the icon already loaded.
            try
            {
                ButtonImage = _GestureSwitch ? AllViewModel.btn_on : AllViewModel.btn_off;
            }
            catch (Exception)
            {
            }
        }

        #endregion

        #region Public Properties

        public string GestureName
        {
            get
            {
                // since name is read only, no need for any notification logic
                return _gestureName;
            }
        }

        public string ActionDisplayName
        {
            get
            {
                return _actionName;
            }
            set
            {
                // The literal "NULL" marks an unassigned action: AllViewModel is told to map this
                // gesture to "NULL" before the local name changes. Any other value only updates
                // the displayed name.
                if (value.Equals("NULL"))
                {
                    AllViewModel.setGestureToAction(GestureName, "NULL");
                }
                _actionName = value;
                // notify that this value has changed
                OnPropertyChanged("ActionDisplayName");
            }
        }

        public string ActionKey
        {
            get
            {
                return _actionKey;
            }
            // Unlike the other setters, this one raises no change notification, so bindings to
            // ActionKey do not refresh when it is set.
            set
            {
                _actionKey = value;
            }
        }

        public bool GestureSwitch
        {
            get
            {
                return _GestureSwitch;
            }
            set
            {
                // In basic mode, switching on is refused with a modal notice when
                // EnabledGestureCount reports more than four (for example 5). Switching off is
                // never limited.
                if (Gesture2Launch.App.is_Basic)
                {
                    if (value == true)
                    {
                        if (AllViewModel.EnabledGestureCount() > 4 && value == true)
                        {
                            string msg = App.Current.FindResource("atMostString").ToString();
                            NoteWindow w = new NoteWindow(msg);
                            w.ShowDialog();
                            return;
                        }
                    }
                }

                // The field, image and notification change only if AllViewModel returns true. On
                // false, or after the basic-mode refusal, the setter leaves everything as it was
                // and raises no PropertyChanged.
                bool ret = AllViewModel.SetGestureSwitch(GestureName, value);
                if (ret)
                {
                    _GestureSwitch = value;
                    ButtonImage = _GestureSwitch ? AllViewModel.btn_on : AllViewModel.btn_off;

                    OnPropertyChanged("GestureSwitch");
                }
            }

        }

        public bool IsEnabled
        {
            get
            {
                return _isEnabled;
            }
            set
            {
                _isEnabled = value;
                OnPropertyChanged("IsEnabled");
            }
        }

        public string IsItemFocused
        {
            get { return _isItemFocused; }
            set
            {
                _isItemFocused = value;
                // Raises the event directly, which has the same effect as calling
                // OnPropertyChanged.
                if (PropertyChanged != null)
                {
                    PropertyChanged(this, new PropertyChangedEventArgs("IsItemFocused"));
                }
            }
        }

        public string IsItemFocusedBorder
        {
            get { return _isItemFocusedBorder; }
            set { 
                _isItemFocusedBorder = value;
                if (this.PropertyChanged != null)
                {
                    this.PropertyChanged(this, new PropertyChangedEventArgs("IsItemFocusedBorder"));
                }
            }
        }

        public bool IsSelected
        {
            get
            {
                return _isSelected;
            }
            set
            {
                _isSelected = value;
                OnPropertyChanged("IsSelected");
            }
        }

        /// <summary>
        /// Read-only; it exposes whatever the constructor managed to load, or an empty BitmapImage
        /// if loading failed.
        /// </summary>
        public BitmapImage Icon
        {
            get { return _icon; }
        }

        public ImageSource ButtonImage
        {
            get { return _buttonImage; }
            set
            {
                _buttonImage = value;
                OnPropertyChanged("ButtonImage");
            }
        }

        #endregion


        #region INotifyPropertyChanged Members

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Setters pass the property name as a string, which must match the bound property's name
        /// exactly for the binding to refresh.
        /// </summary>
        protected void OnPropertyChanged(string strPropertyName)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(strPropertyName));
            }
        }
        #endregion
    }
}
