/*
 * Shows the about dialog and fills its version text when it is built. The text joins the localized
 * "Version Number" resource with the version of the executing assembly. Its buttons either close
 * the window or open the product web page.
 */
using System;
using System.Windows;
using System.Windows.Controls;
namespace Gesture2Launch
{
    /// <summary>
    /// Interaction logic for AboutWindow.xaml
    /// </summary>
    public partial class AboutWindow : Window
    {
        public AboutWindow()
        {
            InitializeComponent();
           System.Reflection.Assembly assembly = System.Reflection.Assembly.GetExecutingAssembly() ;
           System.Version v = assembly.GetName().Version;
           version.Text =  Application.Current.FindResource("Version Number").ToString()  + " v"+ v.ToString();
        }

        private void Back_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }

        private void hyperlink0_Click(object sender, RoutedEventArgs e)
        {
            // Process.Start with a web address hands it to the shell, which opens it in the
            // default browser.
            System.Diagnostics.Process.Start("http://www.vendor.example/products_gesture2launch_full.html");
        }

        private void hyperlink0_Click1(object sender, RoutedEventArgs e)
        {
            System.Diagnostics.Process.Start("http://www.vendor.example/products_gesture2launch_full.html");
        }

    }
}
