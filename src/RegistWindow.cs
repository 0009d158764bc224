/*
 * Registration form for the full edition: a user name, an email and a serial entered as five boxes
 * of five characters. Focus moves to the next box as each one fills. OK checks that no field is
 * empty and passes the joined serial to check_key. A valid key opens the main window and stores
 * the three values in the registry for the next startup. Closing the form any other way shuts the
 * application down, since App uses explicit shutdown.
 */
using System;
using System.Diagnostics;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Microsoft.Win32; //work for register


namespace Gesture2Launch
{
	public partial class RegistWindow : System.Windows.Window
	{
		public RegistWindow()
		{
			this.InitializeComponent();
			
			FocusManager.SetFocusedElement(this, userName);
			// Without this handler, closing the form would leave a process with no window, because
			// App shuts down only when told to.
			this.Closing += new CancelEventHandler(Window_Closing);
		}

		void Window_Closing(object sender, CancelEventArgs e)
		{
			Application.Current.Shutdown();
		}
		private void onTextChanged(object sender, System.Windows.RoutedEventArgs e)
		{
			warningText.Text = "";
		}

		private void textChanged(object sender, System.Windows.RoutedEventArgs e)
		{
			warningText.Text = "";
			TextBox t = sender as TextBox;
			
			// Input longer than five characters, for example pasting "ABCDEFG", is cut to "ABCDE",
			// and focus moves to the next serial box or to OK after the fifth.
			if( t.Text.Length >= 5) {
				t.Text = t.Text.Substring(0, 5);
				
				if ( t.Name.CompareTo("number1") == 0) {
					FocusManager.SetFocusedElement(this, number2);
				}
				else if (t.Name.CompareTo("number2") == 0) {
					FocusManager.SetFocusedElement(this, number3);
				}
				else if (t.Name.CompareTo("number3") == 0) {
					FocusManager.SetFocusedElement(this, number4);
				}
				else if (t.Name.CompareTo("number4") == 0) {
					FocusManager.SetFocusedElement(this, number5);
				}
				else if (t.Name.CompareTo("number5") == 0) {
					FocusManager.SetFocusedElement(this, OKButton);
				}
					
			}
		}

		private void Cancel_Button_Click(System.Object sender, System.Windows.RoutedEventArgs e)
		{
			Close();
		}
		
		private void makeRegiste(string userName, string email, string SN) 
		{
			//write registe table
			RegistryKey rk = Registry.CurrentUser.CreateSubKey(@"Software\Gesture2Launch");
			rk.SetValue("userName" , userName, RegistryValueKind.String);
			rk.SetValue("Address", email, RegistryValueKind.String);
			rk.SetValue("SN", SN, RegistryValueKind.String);
			rk.Dispose();
		}

		private void OK_Button_Click(System.Object sender, System.Windows.RoutedEventArgs e)
		{
			
			if (userName.Text.Length == 0) {
				warningText.Text = Application.Current.FindResource("User Name empty").ToString();
				FocusManager.SetFocusedElement(this, userName);
				return;
			} else if (email.Text.Length == 0) {
				warningText.Text = Application.Current.FindResource("Email empty").ToString();
				FocusManager.SetFocusedElement(this, email);
				return;
			} else if (number1.Text.Length == 0) {
				warningText.Text = Application.Current.FindResource("Serial Number incomplete").ToString();
				FocusManager.SetFocusedElement(this, number1);
				return;
			} else if (number2.Text.Length == 0) {
				warningText.Text = Application.Current.FindResource("Serial Number incomplete").ToString();
				FocusManager.SetFocusedElement(this, number2);
				return;
			} else if (number3.Text.Length == 0) {
				warningText.Text = Application.Current.FindResource("Serial Number incomplete").ToString();
				FocusManager.SetFocusedElement(this, number3);
				return;
			} else if (number4.Text.Length == 0) {
				warningText.Text = Application.Current.FindResource("Serial Number incomplete").ToString();
				FocusManager.SetFocusedElement(this, number4);
				return;
			} else if (number5.Text.Length == 0) {
				warningText.Text = Application.Current.FindResource("Serial Number incomplete").ToString();
				FocusManager.SetFocusedElement(this, number5);
				return;
			}
			
			// The serial is the five boxes joined in order, so five full boxes give a 25-character
			// key.
			bool valid = NativeCodeManager.check_key(number1.Text + number2.Text + number3.Text + number4.Text + number5.Text, userName.Text, email.Text);
			if (valid) {
				warningText.Text = "";
				// The handler is detached first so that Close below does not shut the application
				// down after a successful registration.
				this.Closing -= new CancelEventHandler(Window_Closing);
				// MainWindow already exists when App created it before this form opened; otherwise
				// it is created here with its GUI shown.
				if (App.main == null)
				{
					App.main = new MainWindow(false);
				}
				App.main.Show();
				// Stored under the same value names that App.ifRegisted reads at the next startup.
				makeRegiste(userName.Text, email.Text, number1.Text+number2.Text+number3.Text+number4.Text+number5.Text);
				
				Close();
				return;
				
			}
			warningText.Text = App.Current.FindResource("regist error").ToString();
		}
		
		private void Moreinfo_btn_click(System.Object sender, System.Windows.RoutedEventArgs e)
		{
			try {
				Process.Start(new ProcessStartInfo(App.buy_link));
			} catch (Exception ApplicationException) {
				try {
					Process.Start(new System.Diagnostics.ProcessStartInfo("IExplore.exe", App.buy_link));
				} catch {
					System.Windows.MessageBox.Show("Can't find your browser, please use the following link:\n" + App.buy_link);
				}
			}
		}
		
	}
}
