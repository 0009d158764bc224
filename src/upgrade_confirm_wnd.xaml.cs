/*
 * Confirms an upgrade. OK starts SilenceUpdate.exe from the application's folder, hides the tray
 * icon, closes the touch capturer and shuts the application down. Cancel only closes the window.
 * The hyperlink and the price image open links, and the price image falls back to other options
 * when the default handler fails.
 */
using System.Windows;
using System;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using System.Windows.Input;
using System.Windows.Navigation;
namespace Gesture2Launch
{
    /// <summary>
    /// upgrade_confirm_wnd.xaml 的交互逻辑
    /// </summary>
    public partial class upgrade_confirm_wnd : Window
    {
        public upgrade_confirm_wnd()
        {
            InitializeComponent();
        }

        private void Cancel_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }

        private void OK_click(object sender, RoutedEventArgs e)
        {
            string directoryName = Path.GetDirectoryName(Assembly.GetExecutingAssembly().GetName().CodeBase);
            // CodeBase is a URI, so GetDirectoryName yields something like file:\C:\App, and
            // removing the first six characters leaves C:\App.
            directoryName = directoryName.Remove(0,6);
            string app_path = Path.Combine(directoryName, "SilenceUpdate.exe");
            ProcessStartInfo info = new ProcessStartInfo();
            info.FileName = app_path;
            info.CreateNoWindow = true;
            // The folder is quoted so that a path containing spaces reaches the updater as one
            // argument.
            info.Arguments = "\"" + directoryName + "\"";
            info.UseShellExecute = true;
            // A failure to start the updater is swallowed, and the shutdown steps below run either
            // way.
            try
            {
                Process p = Process.Start(info);
                p.Dispose();
            }
            catch (System.Exception)
            {
            }
            if (MainWindow.tray != null)
            {
                MainWindow.tray.HideNotifyIcon();
            }
            NativeCodeManager.CloseTouchCaturer();
            this.Close();
            Application.Current.Shutdown();
        }

        private void Hyperlink_RequestNavigate_1(object sender, RequestNavigateEventArgs e)
        {
            Process.Start(new ProcessStartInfo(e.Uri.AbsoluteUri));
            e.Handled = true;
        }

        private void Price_image_MouseDown(object sender, MouseButtonEventArgs e)
        {
            try
            {
                Process.Start(new ProcessStartInfo(App.buy_link));
            }
            catch (Exception)
            {
                // If the default handler fails, IExplore.exe is tried with the link, and a message
                // box showing the link is the last resort.
                try
                {
                    Process.Start(new ProcessStartInfo()
                    {
                        FileName = "IExplore.exe",
                        Arguments = App.buy_link

                    });
                }
                catch
                {
                    MessageBox.Show("Can't find your browser, please use the following link:\n" + App.buy_link);
                }
            } 
        }
    }
}
