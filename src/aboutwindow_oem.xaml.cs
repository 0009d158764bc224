/*
 * About window whose content depends on App.is_Basic. The constructor hides the upgrade image and
 * button and sets the version label from the "Full version" resource when the build is not basic,
 * then appends the executing assembly's version to the label text. Both hyperlink handlers open
 * the basic or the full product page according to the same flag, and the upgrade button opens a
 * modal confirmation window.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Reflection;
using System.Diagnostics;

namespace Gesture2Launch
{
    /// <summary>
    /// Interaction logic for aboutwindow_oem.xaml
    /// </summary>
    public partial class AboutWindow_OEm : Window
    {
        public AboutWindow_OEm()
        {
            InitializeComponent();
            // The basic build keeps the label's existing content.
            if (!App.is_Basic)
            { 
                Upgrade_img.Visibility = Visibility.Hidden;
                Upgrade_btn.Visibility = Visibility.Hidden;
    
                Version_label.Content = Application.Current.FindResource("Full version").ToString();
            }

            Assembly CurAssembly = System.Reflection.Assembly.GetExecutingAssembly();
            Version v = CurAssembly.GetName().Version;

            // This runs for both builds, so the label becomes its current text, a space and a
            // four-part version such as 1.2.0.0.
            Version_label.Content = Version_label.Content + " " + v.ToString();

        }

        private void hyperlink0_Click(object sender, RoutedEventArgs e)
        {
            if (App.is_Basic)
            {
                System.Diagnostics.Process.Start("http://www.vendor.example/products_gesture2launch_basic.html");

            }
            else
            {
                System.Diagnostics.Process.Start("http://www.vendor.example/products_gesture2launch_full.html");
            }
        }

        private void hyperlink0_Click1(object sender, RoutedEventArgs e)
        {
            if (App.is_Basic)
            {
                System.Diagnostics.Process.Start("http://www.vendor.example/products_gesture2launch_basic.html");

            }
            else
            {
                System.Diagnostics.Process.Start("http://www.vendor.example/products_gesture2launch_full.html");
            }
        }

        private void Upgrade_btn_Click_1(object sender, RoutedEventArgs e)
        {
            upgrade_confirm_wnd wnd = new upgrade_confirm_wnd();
            // ShowDialog blocks until the confirmation window closes.
            wnd.ShowDialog();
        }
    }
}
