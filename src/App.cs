/*
 * Starts the application and decides what to show first. The edition comes from the assembly's
 * Guid attribute: only FULL_GUID makes it the full edition. Startup loads the string resources for
 * the UI culture and allows one running instance per Windows user. The full edition then either
 * opens RegistWindow, when the stored registration fails check_key, or warns about an invalid key
 * before creating MainWindow. Later launches only bring the existing main window to the front.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Imaging; //for image
using System.Windows.Shapes;
using Microsoft.Win32;

using Microsoft.Shell;

namespace Gesture2Launch
{
	/// <summary>
	/// App 的交互逻辑
	/// </summary>
	public partial class App : System.Windows.Application, ISingleInstanceApp
	{
		/// <summary>
		/// The user name is appended so that each Windows user gets a separate single-instance key.
		/// </summary>
		private static string GUID = "3fe8367a-7a74-4521-9b1b-690ac485f03c" + Environment.UserName;
		private static string BASIC_GUID = "e1521b7d-5aa6-44f4-8d08-4a0237f2594c";
		private static string FULL_GUID = "38c5b43b-b287-4c20-b6c7-0c409516da73";
		/// <summary>
		/// Stays true unless OnStartup finds the full-edition GUID on the assembly.
		/// </summary>
		public static bool is_Basic = true;

		public static MainWindow main = null;
		
		public static string buy_link = "http://www.welnotia.com/products_gesture2launch_full_buynow.html";
		/// <summary>
		/// Per-user settings folder under ApplicationData.
		/// </summary>
		public static string userCfgLocation = System.IO.Path.Combine(System.Environment.GetFolderPath(System.Environment.SpecialFolder.ApplicationData), "Gesture2Launch");
		
		[DllImport("user32.dll", EntryPoint = "ShowWindow")]
		private static extern bool ShowWindow(IntPtr hWnd, int nCmdShow);
		
		[DllImport("user32.dll", EntryPoint = "FindWindow", SetLastError = true)]
		private static extern IntPtr FindWindow(string lpClassName, string lpWindowName);
		
		[DllImport("user32.dll", EntryPoint = "SetActiveWindow")]
		public static extern int SetActiveWindow(IntPtr hwnd);
		
		public static string Culture { get; set; }
		
		void CurrentDomain_UnhandledException(object sender, System.UnhandledExceptionEventArgs e)
		{
			System.Windows.MessageBox.Show("-----------\n" + e.ExceptionObject.ToString());
		}
		
		protected override void OnStartup(StartupEventArgs e)
		{
			base.OnStartup(e);
			GetCulture();
			var assembly = System.Reflection.Assembly.GetExecutingAssembly();
			System.Runtime.InteropServices.GuidAttribute attr =
				(System.Runtime.InteropServices.GuidAttribute)assembly.GetCustomAttributes(typeof(System.Runtime.InteropServices.GuidAttribute), true)[0];
			string id = attr.Value;

			if (id.Equals(FULL_GUID, StringComparison.OrdinalIgnoreCase))
			{
				is_Basic = false;
			}
			
			AppDomain.CurrentDomain.UnhandledException += new UnhandledExceptionEventHandler(CurrentDomain_UnhandledException);
			// With explicit shutdown, closing a window such as RegistWindow does not end the
			// process; the process stops only when Shutdown is called.
			this.ShutdownMode = ShutdownMode.OnExplicitShutdown; //防止登陆时候出错退出
			
			// A second launch shuts itself down here, and the running instance is told through
			// SignalExternalCommandLineArgs.
			if (!SingleInstance<App>.InitializeAsFirstInstance(GUID))
			{
				
				Application.Current.Shutdown();
				return;
			}
			
			// With "-nogui" the main window is still created but not shown.
			bool nogui = e.Args.Contains("-nogui");
			
			//无授权文件 启动注册界面
			if ( !is_Basic && !ifRegisted()) {
				RegistWindow rw = new RegistWindow();
				rw.Show();
				return;
			}
			
			if (!is_Basic) {
				using (RegistryKey Programme = Registry.CurrentUser.CreateSubKey(@"Software\Gesture2Launch"))
				{
					// GetValue returns an object, so only a string "1", or a missing value that
					// falls back to the default, counts as valid.
					if (!Programme.GetValue("valid", "1").Equals("1"))
					{
						KeyInvalid_prompt_wnd keyInvalid = new KeyInvalid_prompt_wnd();
						keyInvalid.ShowDialog();
					}
				}
			}
			using (RegistryKey Programme = Registry.CurrentUser.CreateSubKey(@"Software\Gesture2Launch"))
			{
				// The basic edition always gets the main window; the full edition gets it only
				// while "valid" still reads as "1".
				if (is_Basic || ( Programme.GetValue("valid", "1").Equals("1"))) //授权文件识别成功
				{
					main = new MainWindow( nogui );
					
					if (!nogui)
					{
						main.Show();
					}
				}
			}
		}
		
		protected override void OnExit(ExitEventArgs e)
		{
			SingleInstance<App>.Cleanup();
			base.OnExit(e);
		}

		#region ISingleInstanceApp Members
		
		public bool SignalExternalCommandLineArgs(IList<string> args)
		{
			// Brings the existing main window forward; nothing happens if startup never created
			// it.
			if (App.main != null)
			{
				main.Show();
				main.ShowInTaskbar = true;
				main.Activate();
				main.Focus();
			}

			return true;
		}

		#endregion
		
		
		/// <summary>
		/// Reads the name, email and serial that RegistWindow.makeRegiste stored; a missing value
		/// becomes the text "null" before the key check.
		/// </summary>
		bool ifRegisted() {
			var Programme = Registry.CurrentUser.CreateSubKey(@"Software\Gesture2Launch");
			string userName = null;
			string email = null;
			string sn = null;
			try
			{
				userName = Programme.GetValue("userName", "null").ToString();
				email = Programme.GetValue("Address", "null").ToString();
				sn = Programme.GetValue("SN", "null").ToString();
			} catch (Exception ArgumentException){
				return false;
			}
			Programme.Dispose();
			return NativeCodeManager.check_key(sn, userName, email);
		}
		
		public void GetCulture()
		{
			Culture = string.Empty;
			try {
				Culture = System.Threading.Thread.CurrentThread.CurrentUICulture.Name;
			} catch (Exception) { }
		
			// An empty or unreadable UI culture falls back to "en-US".
			Culture = string.IsNullOrEmpty(Culture) ? "en-US" : Culture;
		
			//load the resource
			var dictionaryList = new List<ResourceDictionary>();
			foreach (ResourceDictionary dictionary in Application.Current.Resources.MergedDictionaries)
			{
				dictionaryList.Add(dictionary);
			}
			// For example culture "de-DE" looks for "StringResource.de-DE.xaml"; if that is not
			// merged, "StringResource.xaml" is used instead.
			var requestedCulture = string.Format("StringResource.{0}.xaml", Culture);
			var resourceDictionary = dictionaryList.FirstOrDefault(d => d.Source.OriginalString.Equals(requestedCulture));
			if (resourceDictionary == null)
			{
				requestedCulture = @"StringResource.xaml";
				resourceDictionary = dictionaryList.FirstOrDefault(d => d.Source.OriginalString.Equals(requestedCulture));
			}
			if (resourceDictionary != null)
			{
				// Removing the dictionary and adding it back moves it to the end of the merged
				// list, so its keys take precedence over earlier dictionaries.
				Application.Current.Resources.MergedDictionaries.Remove(resourceDictionary);
				Application.Current.Resources.MergedDictionaries.Add(resourceDictionary);
			}
		}
		
	}
}
