/*
 * Checks a server for a newer release of the running program and offers it to the user.
 * UpdatePrompt reads the running assembly's version, downloads an XML version file (choosing the
 * file by App.is_Basic), and deserializes it into InfoData. It compares the two versions and, if
 * the server's is newer, opens OnlineUpdateWindow on the application's dispatcher.
 * CreateVersionData writes the same XML format from the running assembly's version, so that file
 * can be published for later checks.
 */
using System;
using System.Diagnostics;
using System.Net;
using System.IO;
using System.Xml.Serialization;
using System.Threading;

using System.Windows.Threading;
using System.Windows;
using UIControls;

namespace Gesture2Launch
{
    class OnlineUpdate
    {
        public OnlineUpdate() { }

        /// <summary>
        /// Returns null instead of throwing when the server cannot be reached, so callers treat
        /// that case like a missing update.
        /// </summary>
        public static Stream downloadVersionInfo(String uri)
        {
            try
            {
                WebClient onlineFile = new WebClient();
                return onlineFile.OpenRead(uri);
            }
            catch (WebException)
            {
                System.Console.WriteLine("no server");
                return null;
            }
        }
        public static void CreateSerializeFile(string path, InfoData data)
        {
            // FileMode.Create replaces any existing file at the path.
            FileStream fs = new FileStream(path, FileMode.Create);
            
            Console.WriteLine(data.Description);
            Console.WriteLine(data.VersionInfo);

            XmlSerializer xmlser = new XmlSerializer(typeof(InfoData));
            xmlser.Serialize(fs, data);
            fs.Close();
        }

        public static bool NeedUpdate(Version current, Version serverInfo)
        {
            
            Console.WriteLine("------------Here current is: "+current);
            Console.WriteLine("------------Here serverInfo is: " + serverInfo);
            return current.CompareTo(serverInfo) < 0;

        }

        /// <summary>
        /// Any exception while reading yields null. The finally block closes the stream in every
        /// case, so the caller must not reuse it.
        /// </summary>
        public static InfoData DeSerializeFile(Stream flow)
        {
            try
            {
                XmlSerializer xmlser = new XmlSerializer(typeof(InfoData));
                InfoData data = xmlser.Deserialize(flow) as InfoData;

                return data;
            }
            catch (Exception e)
            {
                Console.WriteLine(e.ToString());
                return null;
            }
            finally
            {
                if (flow != null)
                    flow.Close();
            }
        }

        /// <summary>
        /// Stamps the file with the executing assembly's version, which is the value UpdatePrompt
        /// later compares against.
        /// </summary>
        public static void CreateVersionData(string path, string des, string url)
        {
            System.Reflection.Assembly a = System.Reflection.Assembly.GetExecutingAssembly();
            Version version = a.GetName().Version;
            InfoData data = new InfoData(version, des, url);
            CreateSerializeFile(path, data);
        }

        private static void showDialog(InfoData ret)
        {
            MessageBoxButton but = MessageBoxButton.YesNo;
            String caption = "New version is available";
            String tt = "New version : " + ret.VersionInfo.ToString() + "\nChange Log :\n" + ret.Description + "\nDownload it now ?";
            MessageBoxResult ret2 = MessageBox.Show(tt, caption, but);
            if (ret2 == MessageBoxResult.Yes)
            {
                Uri link;
                if (Uri.TryCreate(ret.DownloadLink, UriKind.Absolute, out link)
                    && (link.Scheme == Uri.UriSchemeHttp || link.Scheme == Uri.UriSchemeHttps))
                {
                    Process.Start(link.AbsoluteUri);
                }
            }
        }

        public static void UpdatePrompt()
        {
            int i = 0;
            System.Reflection.Assembly assembly = System.Reflection.Assembly.GetExecutingAssembly();
            Version currentVersion = assembly.GetName().Version;
            Console.WriteLine("will check update");
            // The post-increment runs the body for i = 1, 2 and 3, which is three download
            // attempts with no pause between them.
            while (i++ < 3)
            {
                Console.WriteLine(i);
                InfoData ret;
                if (!(App.is_Basic))
                    ret = DeSerializeFile(downloadVersionInfo("https://updates.example/winapps/Gesture2Launch/versionInfo_full.xml"));
                else
                    ret = DeSerializeFile(downloadVersionInfo("https://updates.example/winapps/Gesture2Launch/versionInfo_basic.xml"));
            
                // A null result means the download or the parse failed, so the loop tries again.
                if (ret != null && ret.VersionInfo != null)
                {
                    Version serverVersion = new Version(ret.VersionInfo);
                    if (NeedUpdate(currentVersion, serverVersion))
                    {
                        Thread.Sleep(1000);
                        // Invoke runs the window creation on the application's dispatcher thread,
                        // where WPF windows must be created. It blocks until the modal dialog
                        // closes.
                        Application.Current.Dispatcher.Invoke(new Action(() =>
      {
          OnlineUpdateWindow m = new OnlineUpdateWindow(ret);
          m.ShowDialog();
      }), DispatcherPriority.Loaded);

                    }
                    // Stops after the first successful read whether or not an update was found, so
                    // a newer version is shown at most once.
                    return;
                }
            }
        }

    }
}
