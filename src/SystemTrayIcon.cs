/*
 * Puts an icon in the notification area for a WPF window. The icon comes from the .ico file beside
 * the executing assembly, and the menu text comes from the WPF application's resources. The
 * context menu's Show item and a left-click on the icon both restore the window to the normal
 * state, show it, activate it and put it back in the taskbar. Exit hides the icon first and then
 * shuts the application down.
 */
using System;
using System.Windows.Forms;
using System.Reflection;
using System.Windows;

namespace Gesture2Launch
{
    /// <summary>
    /// working with Systemtray-icon and ContextMenu
    /// The icon is loaded from the .ico file next to the executable
    /// </summary>
    public class SystemTrayIcon
    {
        /// <summary>
        /// Holds the window that the show and click handlers restore. It is set once by the
        /// constructor.
        /// </summary>
        private Window window;
        private System.Windows.Forms.NotifyIcon notifyIcon;

        private System.Windows.Forms.ContextMenu contextMenu;
        private System.Windows.Forms.MenuItem menuItem_show;
        private System.Windows.Forms.MenuItem menuItem_exit;

        //constructor... initialize component
        public SystemTrayIcon(Window mainWindow)
        {
            window = mainWindow;

            notifyIcon = new System.Windows.Forms.NotifyIcon();

            // CodeBase is in URI form, so the directory string starts with a scheme prefix that
            // must be stripped before it works as a file path.
            string exe_dir = System.IO.Path.GetDirectoryName(System.Reflection.Assembly.GetExecutingAssembly().GetName().CodeBase);
            string icon_path = exe_dir + "\\Gesture2Launch.ico";
            icon_path = icon_path.Remove(0, 6); // remove the 'file:\'
            // ExtractAssociatedIcon throws if the .ico file is not found at the built path.
            notifyIcon.Icon = System.Drawing.Icon.ExtractAssociatedIcon(icon_path);


            //set the ContextMenu: to set the separtor-Line, the number 0,1,2 seems import
            contextMenu = new System.Windows.Forms.ContextMenu();
            menuItem_show = new System.Windows.Forms.MenuItem();
            menuItem_show.Index = 1;
            // FindResource throws when the key is missing from the application resources, so both
            // menu labels must be defined there.
            menuItem_show.Text = System.Windows.Application.Current.FindResource("Tray_icon_show").ToString();
            menuItem_show.Click += new System.EventHandler(show_window);

            menuItem_exit = new System.Windows.Forms.MenuItem();
            menuItem_exit.Index = 0;
            menuItem_exit.Text = System.Windows.Application.Current.FindResource("Tray_icon_exit").ToString();
            menuItem_exit.Click += new System.EventHandler(Exit);
            //--------
            contextMenu.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] { menuItem_show, menuItem_exit });

            //set ContextMenu with in the notifyIcon
            notifyIcon.ContextMenu = contextMenu;

            //attach eventHandler to the notifyIcon Click-Event... left-click=notifyIcon_Click
            notifyIcon.Click+=new System.EventHandler(notifyIcon_Click);

            //make notifyIcon visible
            notifyIcon.Visible = true;
        }

        /// <summary>
        /// Lets other code remove the icon from the tray, for example before the application ends.
        /// </summary>
        public void HideNotifyIcon()
        {
            notifyIcon.Visible = false;
        }

        private void show_window(object Sender, System.EventArgs e)
        {
            // This check also restores a window that is visible but has ShowInTaskbar turned off,
            // a case the left-click handler does not cover.
            if (window.Visibility == System.Windows.Visibility.Hidden ||
                !window.ShowInTaskbar ||
                window.WindowState == System.Windows.WindowState.Minimized)
            {
                window.WindowState = System.Windows.WindowState.Normal;
                window.Show();
                window.Activate();
                window.ShowInTaskbar = true;
            }
        }

        //Exit-event (ContextMenu-Exit: shut down the application)
        private void Exit(Object Sender, System.EventArgs e)
        {
            // The icon is hidden before Shutdown so it is removed from the tray at once.
            notifyIcon.Visible = false;

            System.Windows.Application.Current.Shutdown();
        }

        //notifyIcon_Click... left-click on the tray-icon
        private void notifyIcon_Click(object sender, System.EventArgs e)
        {
            // Left-click acts only on a minimized or hidden window. A window that is visible but
            // kept out of the taskbar stays as it is.
            if (window.WindowState == System.Windows.WindowState.Minimized ||
                window.Visibility == System.Windows.Visibility.Hidden)
            {
                window.WindowState = System.Windows.WindowState.Normal;
                window.Show();
                window.Activate();
                window.ShowInTaskbar = true;
            }
        }
    }
}
