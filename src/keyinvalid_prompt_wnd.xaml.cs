/*
 * Shows a prompt when the stored license key is not valid, letting the user quit or check the key
 * again against a licensing server. The constructor turns off two native features and prepares a
 * background worker. Retry runs that worker, which posts the stored buyer name, email and key and
 * reads a short text reply. On completion the outcome is saved to the registry, and a positive
 * result restarts touch capture and closes the window. OK cancels any pending check, hides the
 * tray icon, closes touch capture and shuts the application down.
 */
using System;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Microsoft.Win32;
using System.Collections.Specialized;
using System.Net;
using System.ComponentModel;

namespace Gesture2Launch
{
    /// <summary>
    /// KeyInvalid_prompt_wnd.xaml 的互動邏輯
    /// </summary>
    public partial class KeyInvalid_prompt_wnd : Window
    {
        private BackgroundWorker worker;

        public KeyInvalid_prompt_wnd()
        {
            InitializeComponent();
            NativeCodeManager.SetCharmBarCptEnable(false, false);
            NativeCodeManager.SetHotKey(false, (UInt32)KeyInterop.VirtualKeyFromKey(Key.Z), false);

            worker = new BackgroundWorker();
            // Needed for the CancelAsync call in ok_click, since CancelAsync throws
            // InvalidOperationException when this is false.
            worker.WorkerSupportsCancellation = true;
            worker.RunWorkerCompleted += new RunWorkerCompletedEventHandler(worker_RunWorkerCompleted);
            worker.DoWork += new DoWorkEventHandler(worker_DoWork);
        }

        private void ok_click(object sender, RoutedEventArgs e)
        {
            if (this.worker.IsBusy)
            {
                this.worker.CancelAsync();
            }

            if (MainWindow.tray != null)
            { MainWindow.tray.HideNotifyIcon(); }

            NativeCodeManager.CloseTouchCaturer();
            this.Close();
            Application.Current.Shutdown();
        }

        private void retry_click(object sender, RoutedEventArgs e)
        {
            // Clicks are ignored while a check is running, because RunWorkerAsync throws on a busy
            // worker. The spinner replaces the warning image until the completion handler swaps
            // them back.
            if (!this.worker.IsBusy)
            {
                warning_image.Visibility = Visibility.Hidden;
                indicator.Visibility = Visibility.Visible;
                this.worker.RunWorkerAsync();
            }
        }

        private void Window_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            Application.Current.Shutdown();
        }

        private void worker_DoWork(object sender, DoWorkEventArgs e)
        {
            WebClient wc = new WebClient();
            // CreateSubKey opens the key, or creates it if it is absent. Missing values fall back
            // to the literal text "null", which is then posted as is.
            RegistryKey userRoot = Registry.CurrentUser.CreateSubKey(@"Software\Gesture2Launch");
            String userName = userRoot.GetValue("userName", "null").ToString();
            String Address = userRoot.GetValue("Address", "null").ToString();
            String SN = userRoot.GetValue("SN", "null").ToString();

            NameValueCollection parameters = new NameValueCollection();
            parameters.Add("buyer_name", userName);
            parameters.Add("email", Address);
            parameters.Add("invited_code", SN);
            parameters.Add("op", "check_valid");

            wc.Encoding = Encoding.UTF8;

            try
            {
                byte[] responsebytes = wc.UploadValues("http://www.licensing.example/paypal/accounts.php", parameters);
                String result = wc.Encoding.GetString(responsebytes);

                // Only a reply of exactly "1" counts as valid. A reply of "0", any other text, or
                // an exception caught below all give false.
                if (result.Equals("1"))
                    e.Result = true;
                else if (result.Equals("0"))
                    e.Result = false;
                else
                    e.Result = false;
            }
            catch (Exception)
            {
                e.Result = false;
            }

            userRoot.Dispose();
            wc.Dispose();
        }

        private void worker_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            indicator.Visibility = Visibility.Hidden;
            warning_image.Visibility = Visibility.Visible;
            // The cast relies on DoWork always setting a Boolean result. The result is stored as
            // the string "1" or "0".
            Boolean result = (Boolean)e.Result;
            RegistryKey userRoot = Registry.CurrentUser.CreateSubKey(@"Software\Gesture2Launch");
            userRoot.SetValue("valid", result ? "1" : "0", RegistryValueKind.String);

            if (result)
            {
                NativeCodeManager.InitTouchCapturerStatus();
                this.Close();
            }
        }
    }
}
