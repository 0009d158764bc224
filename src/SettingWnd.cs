/*
 * Shows the hotkey and charm-bar settings and reads their saved values from the current user's
 * registry key in the constructor. A key pressed in the text box becomes the candidate hotkey:
 * HotKey_Code holds its virtual-key code, and the box shows hotkey_prefix plus the name Get_Char
 * gives for that key. Get_Char reads the static map that init_map fills, so init_map must run
 * before any call to Get_Char. Save passes the checkbox states and HotKey_Code to
 * NativeCodeManager and closes the window. Cancel closes the window without passing anything on,
 * so any key captured in the box is discarded.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using Microsoft.Win32;
using System.Windows.Media.Animation;
using System.Windows.Threading;
using System.Windows.Controls.Primitives;


namespace Gesture2Launch
{
    public partial class SettingWnd : Window
    {

        /// <summary>
        /// Maps digit keys to their display text; it is static, so it is built once and shared by
        /// every SettingWnd. Get_Char reads it and expects it to be non-null.
        /// </summary>
        private static Dictionary<Key, string> key_description_map;

        /// <summary>
        /// Holds the Windows virtual-key code of the chosen hotkey. It is loaded from the registry,
        /// replaced by each accepted key press and handed to SetHotKey on Save. For example, the
        /// default Key.Z becomes 90 (0x5A).
        /// </summary>
        private uint HotKey_Code;

        private static string hotkey_prefix = "Ctrl + Alt + ";

        public SettingWnd()
        {
            // CreateSubKey opens the key or creates it when missing, so on a first run the reads
            // below fall back to their defaults instead of failing.
            RegistryKey rk = Microsoft.Win32.Registry.CurrentUser.CreateSubKey(@"Software\Gesture2Launch");
            string Hotkey_text = rk.GetValue("HOTKEY_KEYCODE", KeyInterop.VirtualKeyFromKey(Key.Z).ToString()).ToString();
            // Parse throws if the stored value is not a decimal unsigned number.
            HotKey_Code = UInt32.Parse(Hotkey_text);


            init_map();
            InitializeComponent();

            // A missing value counts as "1". Any stored value other than exactly "1" leaves the
            // box unchecked.
            Hotkey_text = rk.GetValue("CHARMBAR_ENABLE", "1").ToString();
            bool isCheck = Hotkey_text.Equals("1");
            CharmBar_cbx.IsChecked = isCheck;

            Hotkey_text = rk.GetValue("HOTKEY_ENABLE", "1").ToString();
            isCheck = Hotkey_text.Equals("1");
            HotKey_cbx.IsChecked = isCheck;
            HotKey_txtBox.IsEnabled = isCheck;

            // If the stored code maps to a key outside A–Z and 0–9, Get_Char returns null and only
            // the prefix is shown.
            HotKey_txtBox.Text = hotkey_prefix + Get_Char(System.Windows.Input.KeyInterop.KeyFromVirtualKey((int)HotKey_Code));

            // In basic mode the charm-bar option is forced off and grayed out, overriding whatever
            // the registry held.
            if (App.is_Basic)
            {
                CharmBar_cbx.IsEnabled = false;
                CharmBar_cbx.IsChecked = false;
                CharmBar_cbx.Foreground = Brushes.Gray;
            }

            if (!keyboardDetector.hasKeyboard())
            {
                HotKey_txtBox.IsEnabled = false;
            }

            rk.Dispose();
        }

        private void HotKeyBox_PreviewKeyDown(object sender, System.Windows.Input.KeyEventArgs e)
        {
            // Marking every key as handled stops the box from taking normal typing, so its text
            // changes only through code.
            e.Handled = true;

            if (e.IsRepeat) return;

            string show = Get_Char(e.Key);
            // Unsupported keys such as F1 or Shift are ignored, and the previous HotKey_Code stays
            // in place.
            if (show == null) return;

            HotKey_Code = (uint)KeyInterop.VirtualKeyFromKey(e.Key);
            HotKey_txtBox.Text = hotkey_prefix + show;
            HotKey_txtBox.Select(HotKey_txtBox.Text.Length, 0);
        }

        private void HotKey_cbx_CheckChange(object sender, RoutedEventArgs e)
        {
            CheckBox cbx = e.Source as CheckBox;
            HotKey_txtBox.IsEnabled = cbx.IsChecked.Value;
        }

        private void HotKey_txtBox_GotKeyboardFocus(object sender, KeyboardFocusChangedEventArgs e)
        {
            HotKey_tooltip.Visibility = System.Windows.Visibility.Visible;

            TextBox txtBox = e.Source as TextBox;
            // On focus the box shows only the prefix as a prompt, and the caret is placed after
            // it.
            txtBox.Text = hotkey_prefix;
            txtBox.Select(txtBox.Text.Length, 0);
        }

        private void HotKey_txtBox_LostKeyboardFocus(object sender, KeyboardFocusChangedEventArgs e)
        {
            HotKey_tooltip.Visibility = System.Windows.Visibility.Hidden;
            Key key = KeyInterop.KeyFromVirtualKey((int)HotKey_Code);

            TextBox txtBox = e.Source as TextBox;
            // On leaving, the text is rebuilt from HotKey_Code. This shows the newly captured key,
            // or the previous key if none was accepted.
            txtBox.Text = hotkey_prefix + Get_Char(key);
        }

        private static String Get_Char(Key key)
        {
            // Key.A through Key.Z form one contiguous range in the Key enum, and ToString on them
            // gives the bare letter.
            if (key >= Key.A && key <= Key.Z)
            {
                return key.ToString();
            }

            if (key_description_map.ContainsKey(key))
            {
                return key_description_map[key];
            }

            return null;
        }

        private void Save_Click_1(object sender, RoutedEventArgs e)
        {
            bool? isChecked = CharmBar_cbx.IsChecked;
            NativeCodeManager.SetCharmBarCptEnable(isChecked.Value, true);

            NativeCodeManager.SetHotKey(HotKey_cbx.IsChecked.Value, HotKey_Code, true);
            this.Close();
        }

        private void Cancel_Click_1(object sender, RoutedEventArgs e)
        {
            this.Close();
        }

        private static void init_map()
        {
            // Returning early keeps later windows from adding the same keys again, which
            // Dictionary.Add would reject.
            if (key_description_map != null) return;

            key_description_map = new Dictionary<Key, string>();
            key_description_map.Add(Key.D0, "0");
            key_description_map.Add(Key.D1, "1");
            key_description_map.Add(Key.D2, "2");
            key_description_map.Add(Key.D3, "3");
            key_description_map.Add(Key.D4, "4");
            key_description_map.Add(Key.D5, "5");
            key_description_map.Add(Key.D6, "6");
            key_description_map.Add(Key.D7, "7");
            key_description_map.Add(Key.D8, "8");
            key_description_map.Add(Key.D9, "9");
        }
    }
}
