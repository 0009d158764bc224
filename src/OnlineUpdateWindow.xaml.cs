/*
 * Shows an available update's version and change notes, and on Download opens its link in the
 * default handler, falling back to Internet Explorer and then to a message box that shows the
 * link.
 */
using System;
using System.Diagnostics;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;

namespace Gesture2Launch
{
	public partial class OnlineUpdateWindow : System.Windows.Window
	{
		
		/// <summary>
		/// Set only by the InfoData constructor; Download_Click reads its link.
		/// </summary>
		InfoData data = null;
		
		public OnlineUpdateWindow()
		{
			this.InitializeComponent();
		}
		
		
		/// <summary>
		/// Keeps ret so Download can open its link; fills the version label and change
		/// notes from it.
		/// </summary>
		public OnlineUpdateWindow( InfoData ret )
		{
			this.InitializeComponent();
			data = ret;
			changelog.Text = ret.Description;
			newVersion.Content = App.Current.FindResource("Version Number").ToString() + ": " + ret.VersionInfo;
		}

		void Back_Click(System.Object sender, System.Windows.RoutedEventArgs e)
		{
			Close();
		}

		void Download_Click(System.Object sender, System.Windows.RoutedEventArgs e)
		{
			// The window closes before the browser is started, so the window is gone even if every
			// launch attempt fails.
			Close();
			try {
				Process.Start(new ProcessStartInfo(data.DownloadLink));
			} catch (Exception) {
				try {
					Process.Start(new System.Diagnostics.ProcessStartInfo("IExplore.exe", data.DownloadLink));
				} catch {
					System.Windows.MessageBox.Show("Can't find your browser, please use the following link:\n" + data.DownloadLink);
				}
			}
		}
	}
}
