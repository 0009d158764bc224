/*
 * Sets up the main window and the background work that starts with it. The first construction
 * creates the shared AllViewModel, and later windows reuse it. The constructor starts a background
 * update check and, unless App.is_Basic is set, a background registration check against a remote
 * server. Once the window is initialized, the native capturer is opened after a two-second delay.
 * Closing is cancelled so that the window is only hidden, optionally after a note dialog.
 */
using System;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Net;
using System.Threading;
using System.ComponentModel;
using Microsoft.Win32;
using System.Runtime.InteropServices;

namespace Gesture2Launch
{
    /// <summary>
    /// MainWindow.xaml 的互動邏輯
    /// </summary>
    public partial class MainWindow
    {
        #region hide setconsole Window

        /// <summary>
        /// Win32 entry points for finding a top-level window by class or title and changing how it
        /// is shown.
        /// </summary>
        [DllImport("user32.dll")]
        private static extern bool ShowWindow(IntPtr hWnd, int nCmdShow);
        [DllImport("user32.dll", SetLastError = true)]
        private static extern IntPtr FindWindow(string lpClassName, string lpWindowName);


        #endregion
        /// <summary>
        /// Static and shared, so every MainWindow and any other reader sees the same model
        /// instance.
        /// </summary>
        public static AllViewModel allData { get; set; }
        private Thread detectUpdateThread;
        /// <summary>
        /// Static, and replaced by each new MainWindow.
        /// </summary>
        public static SystemTrayIcon tray;

        /// <summary>
        /// When nogui is true, Visibility is left as InitializeComponent set it.
        /// </summary>
        public MainWindow(Boolean nogui) 
        {
             
            if (MainWindow.allData == null)
            {
                allData = new AllViewModel();
            }
  
            // Subscribed before InitializeComponent, which raises Initialized while loading the
            // XAML; subscribing afterwards would miss the event.
            this.Initialized += MainWindow_Initialized;
            InitializeComponent();

            if (!nogui)
            {
                this.Visibility = Visibility.Visible;
            }
            

            this.Closing += Window_Closing;

            detectUpdateThread = new Thread(OnlineUpdate.UpdatePrompt);
            // Background threads do not keep the process alive after the UI exits.
            detectUpdateThread.IsBackground = true;
            detectUpdateThread.Start();

            if (!App.is_Basic)
            {
                Thread thrnew = new Thread(CheckSerialNumber_online);
                thrnew.IsBackground = true;
                thrnew.Start();
            }

            tray = new SystemTrayIcon(this);

        }


        void MainWindow_Initialized(object sender, EventArgs e)
        {
              // The delay runs off the UI thread, so startup is not blocked for two seconds.
              Thread thr = new Thread(forSleep);
              thr.IsBackground = true;
              thr.Start();
        }

        /// <summary>
        /// Started through Start() with no argument, so sender is null.
        /// </summary>
        void forSleep(object sender)
        {
            Thread.Sleep(2000);
            // The capturer is opened before its touch status is initialized; the calls stay in
            // this order.
            Gesture2Launch.NativeCodeManager.OpenCapturer();
            Gesture2Launch.NativeCodeManager.InitTouchCapturerStatus();

        }

        void Window_Closing(object sender, CancelEventArgs e)
        {
            Boolean notify = AllViewModel.checkNeedNotify();
            if (notify)
            {
                CloseNoteWindow win = new CloseNoteWindow();
                try
                {
                    // Any exception from the dialog is swallowed, so the window is still hidden
                    // below.
                    win.ShowDialog();
                }
                catch (Exception)
                {

                }
            }
               
          

            // Cancelling keeps the window and the process alive; it is hidden and removed from the
            // taskbar instead of closed.
            e.Cancel = true;
            this.Hide();
            this.ShowInTaskbar = false;


        }


        private void CheckSerialNumber_online()
        {
          

            Thread.Sleep(4000);

            WebClient wb = new WebClient();
            

            
               
                RegistryKey hklm = Registry.CurrentUser;
                // Opens or creates the key under HKCU; any missing value reads as the literal
                // string "null".
                RegistryKey main_key = hklm.CreateSubKey("Software\\Gesture2Launch");


                String theUserName = main_key.GetValue("userName", "null").ToString();

                String AddressTxt = main_key.GetValue("Address", "null").ToString();

                String SNTxt = main_key.GetValue("SN", "null").ToString();

                System.Collections.Specialized.NameValueCollection postData = new System.Collections.Specialized.NameValueCollection() 
            { 
                { "buyer_name", theUserName }, 
                { "email", AddressTxt }, 
                { "invited_code", SNTxt },
                { "op", "check_valid" },
            };
                wb.Encoding = Encoding.UTF8;
                // A reply of "1" or "0" stores the valid flag and ends the loop. Any other reply,
                // or an exception, waits 30 minutes (30 × 60 × 1000 = 1,800,000 ms) and posts
                // again.
                while (true)
                {
                    try
                    {
                        byte[] response = wb.UploadValues("http://www.licensing.example/paypal/accounts.php", postData);
                        string result = wb.Encoding.GetString(response);

                        if (result.Equals("1"))
                        {
                            main_key.SetValue("valid", "1", Microsoft.Win32.RegistryValueKind.String);
                            break;
                        }
                        else if (result.Equals("0"))
                        {
                            main_key.SetValue("valid", "0", Microsoft.Win32.RegistryValueKind.String);
                            
                            // WPF windows belong to the UI thread, so the dialog is queued on the
                            // dispatcher; BeginInvoke does not wait for it to close.
                            Application.Current.Dispatcher.BeginInvoke(new Action(() =>
                            {
                                KeyInvalid_prompt_wnd window2 = new KeyInvalid_prompt_wnd();
                                window2.ShowDialog();

                            }), null);

                            break;

                        }


                    }
                    catch (Exception ee)
                    {
                        Console.WriteLine(ee.ToString());

                    }


                    Thread.Sleep(30 * 60 * 1000);


                }

                // Reached only after a "1" or "0" reply.
                main_key.Dispose();
                wb.Dispose();
        }

    }
}
