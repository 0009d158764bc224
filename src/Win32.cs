/*
 * Builds the launcher's list of Start Menu programs as ProgramGroup entries, using shell32 for
 * localized names and icons and the Windows Script Host for shortcut targets. traversalDir turns
 * each top-level Programs subfolder into one group and merges folders that share a display name.
 * addTopFolderItems gathers loose shortcuts from the all-users and current-user Programs roots
 * into a localized "Others" group inserted first. Both share groupNameSet, a key set of group name
 * plus shortcut file name, so the first shortcut seen under a key wins and later ones are skipped.
 * Icons come from a cached PNG named by the shortcut's FNV hash, or else from the file's native
 * large icon.
 */
using System;
using System.Runtime.InteropServices;
using System.Diagnostics.CodeAnalysis;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Windows.Interop;
using System.IO;
using System.Windows;
using System.Linq;
using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace Gesture2Launch
{
    /// <summary>
    /// Holds the P/Invoke declarations and flag values for the shell, GDI, user32 and image-list
    /// calls.
    /// </summary>
    class Win32
    {
        public const UInt32 SHGFI_ICON = 0x000000100;     // get icon
        public const UInt32 SHGFI_LARGEICON = 0x000000000;     // get large icon
        public const UInt32 SHGFI_SMALLICON = 0x000000001;     // get small icon
        public const UInt32 SHGFI_DISPLAYNAME = 0x000000200;   // get display name
        public const UInt32 SHGFI_SYSICONINDEX = 0x000004000;   // get system icon index
        public const UInt32 ILD_NORMAL = 0x00000000;
    
        /// <summary>
        /// In the calls below, which ask only for SHGFI_DISPLAYNAME, a non-zero return means
        /// szDisplayName was filled.
        /// </summary>
        [DllImport("shell32.dll")]
        public static extern IntPtr SHGetFileInfo(string pszPath, uint dwFileAttributes, ref SHFILEINFO psfi, uint cbSizeFileInfo, uint uFlags);

        [DllImport("gdi32.dll")]
        public static extern bool DeleteObject(IntPtr o);

        [DllImport("user32.dll")]
        public static extern bool DestroyIcon(IntPtr hIcon);

        [DllImport("comctl32.dll", SetLastError = true)]
        public static extern IntPtr ImageList_GetIcon(IntPtr himl, int i, uint flags);
    }

    /// <summary>
    /// SHGetFileInfo's result, in the ANSI layout that Win32.SHGetFileInfo is declared with.
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    public struct SHFILEINFO
    {
        public IntPtr hIcon;
        public int iIcon;
        public uint dwAttributes;
        /// <summary>
        /// The sizes match the fixed character buffers of the native struct: 260 (MAX_PATH) for the
        /// display name and 80 for the type name.
        /// </summary>
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 260)]
        public string szDisplayName;
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 80)]
        public string szTypeName;
    }

    public static class StartMenuLinkCollector
    {
        /// <summary>
        /// Both paths are resolved once, when the class is first used.
        /// </summary>
        public static string CUR_USER_PROGRAM_PATH = System.Environment.GetFolderPath(Environment.SpecialFolder.StartMenu) + @"\Programs";
        public static string ALL_USER_PROGRAM_PATH = System.Environment.GetFolderPath(Environment.SpecialFolder.CommonStartMenu) + @"\Programs";

        /// <summary>
        /// fileName is the upper-cased shortcut target. Anything under System Tools, Accessories or
        /// Administrative Tools is kept. Elsewhere "UNINS" is checked before "DLL"/"EXE", so
        /// C:\APP\UNINS000.EXE is dropped and C:\APP\TOOL.EXE is kept. These are substring tests,
        /// so "EXE" anywhere in the path counts.
        /// </summary>
        private static bool needShow(string groupName, string fileName)
        {
            if (groupName.Equals("System Tools") || groupName.Equals("Accessories") || groupName.Equals("Administrative Tools"))
            {
                return true;
            }

            if (fileName.Contains("UNINS")) return false; // filter uninstall file

            if ( fileName.Contains("DLL") || fileName.Contains("EXE"))
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Reads the .lnk through the WshShell COM object. A shortcut with an empty TargetPath
        /// skips the filter and is kept. Any exception yields null, so one unreadable shortcut
        /// drops only that entry.
        /// </summary>
        private static ActionInfo CreateActionFromLnk(string groupName, string item)
        {
            try
            {
                IWshRuntimeLibrary.WshShell shell = new IWshRuntimeLibrary.WshShell();
                IWshRuntimeLibrary.IWshShortcut link = (IWshRuntimeLibrary.IWshShortcut)shell.CreateShortcut(item);

                if (link.TargetPath.Length != 0 && !needShow(groupName, link.TargetPath.ToUpper()))
                {
                    return null;
                }

                // This name is a fallback: the file name with ".lnk" removed by a case-sensitive
                // Replace, overwritten below when the shell returns a display name.
                String program_name = Path.GetFileName(item).Replace(".lnk","");

                SHFILEINFO shfile = new SHFILEINFO();
                if (IntPtr.Zero != Win32.SHGetFileInfo(item, 0, ref shfile, (uint)Marshal.SizeOf(shfile), Win32.SHGFI_DISPLAYNAME))
                {
                    program_name = shfile.szDisplayName;
                }

                // The hash of the full .lnk path serves as the action's id and as the name of its
                // cached PNG.
                string fnvhash = NativeCodeManager.getFnvHash(item).ToString();

                string link_path = item;

                string icons_location = Path.Combine(App.userCfgLocation,"icons");
                string image_path = Path.Combine(icons_location, (fnvhash+".png"));

                ImageSource bi32;
                if (File.Exists(image_path))
                {
                    FileStream stream = new FileStream(image_path, FileMode.Open);
                    BitmapImage bitmap_image = new BitmapImage();
                    bitmap_image.BeginInit();
                    // OnLoad decodes the whole stream during EndInit, which is why the stream can
                    // be closed right after.
                    bitmap_image.CacheOption = BitmapCacheOption.OnLoad;
                    bitmap_image.StreamSource = stream;
                    bitmap_image.EndInit();
                    stream.Close();
                    bi32 = bitmap_image;
                }
                else
                {
                    // With no cached PNG, the shell's large icon is converted to an ImageSource,
                    // and the native handle is destroyed once the conversion is done.
                    IntPtr hImgLarge = NativeCodeManager.GetFileLargeIcon(item);
                    bi32 = Imaging.CreateBitmapSourceFromHIcon(hImgLarge, System.Windows.Int32Rect.Empty, BitmapSizeOptions.FromEmptyOptions());
                    Win32.DestroyIcon(hImgLarge);
                }

                ActionInfo action_info = new ActionInfo(fnvhash, program_name, ActionInfo.ActionTYpe.Desktop_App, groupName, link_path, bi32);

                return action_info;
            }
            catch (System.Exception)
            {
                return null;
            }

        }

        /// <summary>
        /// Flattens a folder and all its nested subfolders, walked depth-first with an explicit
        /// stack, into one group. StartUp is never listed. When existed_group is given, items are
        /// added to it directly. The dedup key uses the folder name and the file name only, so
        /// "Accessories" + "Paint.lnk" gives "AccessoriesPaint.lnk", and a same-named shortcut in
        /// another subfolder is skipped. Null is returned for a group with no items.
        /// </summary>
        private static ProgramGroup PrepareInfo(string groupName, string groupDoisplayName, string path, HashSet<string> groupNameSet, ProgramGroup existed_group)
        {
            if (groupName.Equals("StartUp")) return null;

            Stack<string> dir_stack = new Stack<string>();
            dir_stack.Push(path);

            ProgramGroup link_group;
            if (existed_group != null)
            {
                link_group = existed_group;
            }
            else
            {
                link_group = new ProgramGroup(groupDoisplayName);
            }

            while (dir_stack.Count != 0)
            {
                string cur_dir = dir_stack.Pop();
                string[] file_names = Directory.GetFiles(cur_dir, "*.lnk");

                foreach(string lnk in file_names)
                {
                    string groupAppName = groupName + Path.GetFileName(lnk);

                    if (groupNameSet.Contains(groupAppName))
                    {
                        continue;
                    }

                    ActionInfo action_info = CreateActionFromLnk(groupName, lnk);
                    if (action_info != null)
                    {
                        link_group.Group.Add(action_info);
                        groupNameSet.Add(groupAppName);
                    }
                }

                string[] sub_dirs = Directory.GetDirectories(cur_dir);
                foreach(string sub in sub_dirs)
                {
                    dir_stack.Push(sub);
                }
            }

            if (link_group.Group.Count > 0)
            {
                return link_group;
            }

            return null;
        }

        
        /// <summary>
        /// Only the immediate subfolders of path become groups, and loose files in path are left to
        /// addTopFolderItems. Matching on display name lets the all-user and current-user copies of
        /// a folder fill one group.
        /// </summary>
        public static void traversalDir(string path, ObservableCollection<ProgramGroup> collection, HashSet<string> groupNameSet)
        {
            string[] all_sub_dirs = Directory.GetDirectories(path);

            foreach (string sub in all_sub_dirs)
            {
                // Get folder english name
                string folder_name = Path.GetFileName(sub);

                // translate the group name
                string groupDisplayName = folder_name;
                SHFILEINFO shfile = new SHFILEINFO();
                if (IntPtr.Zero != Win32.SHGetFileInfo(sub, 0, ref shfile, (uint)Marshal.SizeOf(shfile), Win32.SHGFI_DISPLAYNAME))
                {
                    groupDisplayName = shfile.szDisplayName;
                }

                bool is_exist = false;
                ProgramGroup existed_group = null;

                foreach (ProgramGroup group in collection)
                {
                    if (group.GroupName.Equals(groupDisplayName))
                    {
                        is_exist = true;
                        existed_group = group;
                        break;
                    }
                }

                ProgramGroup new_group = PrepareInfo(folder_name, groupDisplayName, sub, groupNameSet, existed_group);

                // When a group was matched, PrepareInfo has already added to it, so only new,
                // non-empty groups are appended here.
                if (!is_exist && new_group != null )
                {
                    collection.Add(new_group);
                }
            }
        }


        /// <summary>
        /// Recognizes two shortcuts by file name, ignoring case, and turns them into Metro_APP
        /// actions. Their fixed app ID strings become the link path in place of the .lnk path, and
        /// their icon always comes from the shell. Any other file gives null.
        /// </summary>
        private static ActionInfo getSpeciallAction(string path, string groupName)
        {
            string name = Path.GetFileNameWithoutExtension(path);

            bool isMetroControlPanel = name.Equals("Immersive Control Panel", StringComparison.OrdinalIgnoreCase);
            bool isMetroWindowsStore = name.Equals("Windows Store", StringComparison.OrdinalIgnoreCase);
            if ( isMetroControlPanel || isMetroWindowsStore )
            {
                string fnvhash = NativeCodeManager.getFnvHash(path).ToString();

                string program_name = Path.GetFileNameWithoutExtension(path);
                SHFILEINFO shfile = new SHFILEINFO();
                if (IntPtr.Zero != Win32.SHGetFileInfo(path, 0, ref shfile, (uint)Marshal.SizeOf(shfile), Win32.SHGFI_DISPLAYNAME))
                {
                    program_name = shfile.szDisplayName;
                }
                
                IntPtr hImgLarge = NativeCodeManager.GetFileLargeIcon(path);
                BitmapSource bi32 = Imaging.CreateBitmapSourceFromHIcon(hImgLarge, System.Windows.Int32Rect.Empty, BitmapSizeOptions.FromEmptyOptions());
                Win32.DestroyIcon(hImgLarge);

                String link_path;
                if (isMetroControlPanel)
                {
                    link_path = "windows.immersivecontrolpanel_cw5n1h2txyewy!microsoft.windows.immersivecontrolpanel";
                }
                else
                {
                    link_path = "winstore_cw5n1h2txyewy!Windows.Store";
                }

                return new ActionInfo(fnvhash, program_name, ActionInfo.ActionTYpe.Metro_APP, groupName, link_path, bi32);
            }

            return null;
        }

        public static void addTopFolderItems(ObservableCollection<ProgramGroup> collection, HashSet<string> groupNameSet)
        {
            // The localized "Others" text is both the group title and the prefix of every dedup
            // key made here.
            string groupName = Application.Current.FindResource("Others").ToString();
            ProgramGroup others_group = new ProgramGroup(groupName);

            // All-users files come first, so when file names collide the all-users shortcut is the
            // one kept.
            List<string> all_subfiles = Directory.GetFiles(ALL_USER_PROGRAM_PATH).ToList();
            all_subfiles.AddRange(Directory.GetFiles(CUR_USER_PROGRAM_PATH).ToList());

            foreach ( string sub in all_subfiles )
            {
                // Only files ending in ".lnk", in any case, are taken. Any file named Desktop with
                // any extension, including Desktop.lnk, is skipped.
                bool is_lnk_file = sub.Substring(sub.Length-4).Equals(".lnk", StringComparison.OrdinalIgnoreCase);
                bool is_desktopini = Path.GetFileNameWithoutExtension(sub).Equals("Desktop", StringComparison.OrdinalIgnoreCase);
                if (!is_lnk_file || is_desktopini)
                {
                    continue;
                }

                string groupAppName = groupName + Path.GetFileName(sub);
                if (groupNameSet.Contains(groupAppName))
                {
                    continue;
                }

                ActionInfo action_info = null;
                // The two special shortcuts are tried first. Every other .lnk goes through the
                // general path, which can also filter it out.
                action_info = getSpeciallAction(sub, groupName);

                if (action_info == null)
                {
                    action_info = CreateActionFromLnk(groupName, sub);
                }

                if (action_info != null)
                {
                    others_group.Group.Add(action_info);
                    groupNameSet.Add(groupAppName);
                }
                
            }

            if (others_group.Group.Count > 0)
            {
                // Inserting at index 0 puts Others ahead of the folder groups, and only when it
                // has at least one item.
                collection.Insert(0, others_group);
            }
        }
    }

}
