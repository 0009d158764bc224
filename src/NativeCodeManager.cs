/*
 * Wraps a native gesture engine behind one managed class: most NativeCodeManager methods choose
 * the 32-bit or 64-bit P/Invoke class by IntPtr.Size and forward to it. The constructor opens the
 * engine's gesture manager, on a gesture folder beside the executable plus the user configuration
 * folder, and then its action manager; the finalizer closes both and the touch capturer. Text
 * results come back through one shared StringBuilder whose capacity is passed as the size limit,
 * and are split on commas or newlines. Static helpers push hotkey and charm-bar settings to the
 * engine, optionally saving them in the registry for InitTouchCapturerStatus to restore.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Runtime.InteropServices;
using System.Windows.Media.Imaging;
using System.Windows;
using Microsoft;

namespace Gesture2Launch
{
	/// <summary>
	/// managed code of module NativeCode
	/// </summary>
    public class NativeCodeManager
    {
        /// <summary>
        /// Returned instead of a name when the native call reports failure with a zero result, so
        /// callers must compare against it rather than treat it as a gesture or action.
        /// </summary>
        const string ERROR = "___ERROR___";
        /// <summary>
        /// Sentinel the native action lookup writes when a gesture has no action; getAction turns
        /// it into "NULL", the same text deleteGestureToActionMap stores to unlink an action.
        /// </summary>
        const string NO_ACTION_FOUND = "__NULLACTION_FOUND__";
        public static string UNRECOGNIZED = "_NO_GESTURE_FOUND_";

        /// <summary>
        /// Pseudo gesture name under which the engine keeps the global recognition switch, read and
        /// written through the ordinary per-gesture switch calls.
        /// </summary>
        const string GLOBAL_SWITCH = "GLOBAL";

        const string METRO_PREFIX = "METRO:\\";
        const string DESKTOP_PREFIX = "DESKTOP:\\";

        /// <summary>
        /// Shared output buffer for every native call that returns text; its Capacity is passed as
        /// the size limit, and each wrapper copies the contents out with ToString before the next
        /// call reuses it.
        /// </summary>
        private StringBuilder dest;

        /// <summary>
        /// Full registry path used with Registry.SetValue when saving hotkey and charm-bar
        /// settings; InitTouchCapturerStatus reads the same values by opening
        /// Software\Gesture2Launch under the current user.
        /// </summary>
        public static string reg_key_val = "HKEY_CURRENT_USER\\Software\\Gesture2Launch";

        public NativeCodeManager()
        {
            // 4 * 1024 = 4096 characters of capacity, which is the size every buffer-filling
            // native call is told it may write.
            dest = new StringBuilder(4 * 1024);

            // CreateDirectory does nothing if the folder already exists, so the user configuration
            // path is guaranteed to exist before the native managers are opened on it.
            System.IO.Directory.CreateDirectory(App.userCfgLocation);
            string userCfgPath = App.userCfgLocation;

            // CodeBase is a file URI, so the directory derived from it still carries the scheme;
            // the gesture subfolder of that directory is what OpenGestureManager receives.
            string execLocation=System.IO.Path.GetDirectoryName(System.Reflection.Assembly.GetExecutingAssembly().GetName().CodeBase)+"\\gesture";
           
            // Strips the six-character file:\ prefix left by GetDirectoryName, e.g.
            // file:\C:\App\gesture becomes C:\App\gesture.
            execLocation = execLocation.Remove(0, 6);


		  

            // A 4-byte pointer means a 32-bit process, which can only load the x86 engine; the
            // same test selects the library in the methods below. The gesture manager is opened
            // before the action manager.
            if (IntPtr.Size == 4)
            {
                NativeCodeManagerCode_x86.OpenGestureManager(execLocation, userCfgPath);
                NativeCodeManagerCode_x86.OpenActionManager(userCfgPath);
            }
            else
            {
                NativeCodeManagerCode_x64.OpenGestureManager(execLocation, userCfgPath);
                NativeCodeManagerCode_x64.OpenActionManager(userCfgPath);
            }
           

        }

        /// <summary>
        /// Runs when the garbage collector finalizes the instance, shutting down both native
        /// managers and the touch capturer in the matching library, so the timing of this cleanup
        /// is not deterministic.
        /// </summary>
        ~NativeCodeManager()
        {

            if (IntPtr.Size == 4)
            {
                NativeCodeManagerCode_x86.CloseGestureManager();
                NativeCodeManagerCode_x86.CloseActionNanager();

                //关闭WIndow 8/8.1上事件捕捉
                NativeCodeManagerCode_x86.CloseTouchCapturer();
            }

            else
            {
                NativeCodeManagerCode_x64.CloseGestureManager();
                NativeCodeManagerCode_x64.CloseActionNanager();

                //关闭WIndow 8/8.1上事件捕捉
                NativeCodeManagerCode_x64.CloseTouchCapturer();
            }
        }


        /// <summary>
        /// Static, so touch capturing can be started without a NativeCodeManager instance; the
        /// finalizer of any instance also closes the capturer.
        /// </summary>
        public static void OpenCapturer()
        {
            if (IntPtr.Size == 4)
                NativeCodeManagerCode_x86.OpenTouchCapturer();
            else
                NativeCodeManagerCode_x64.OpenTouchCapturer();

        }

        /// <summary>
        /// Stops touch capturing in the library matching the process bitness; it is the same native
        /// call the finalizer makes.
        /// </summary>
        public static void CloseTouchCaturer()
        {
            if (IntPtr.Size == 4)
                NativeCodeManagerCode_x86.CloseTouchCapturer();
            else
                NativeCodeManagerCode_x64.CloseTouchCapturer();
        }

        /// <summary>
        /// 从库函数触摸状态的数据中直接识别手势，points是以逗号分割的整型数组
        /// </summary>
        /// <param name="points"></param>
        /// <returns></returns>
        public string getGestureName(string points)
        {
            // Cleared before the call so the result holds only this recognition; a zero return
            // means failure and yields ERROR, otherwise the buffer text is the recognized name.
            dest.Clear();
            if (IntPtr.Size == 4)
            {
                if (NativeCodeManagerCode_x86.recognizeGesture(points, dest, dest.Capacity) == 0)
                {
                    return ERROR;
                }
            }
            else
            {
                if (NativeCodeManagerCode_x64.recognizeGesture(points, dest, dest.Capacity) == 0)
                {
                    return ERROR;
                }
            }
            return dest.ToString();
        }





        /// <summary>
        /// 为手势添加或者删除开关
        /// </summary>
        /// <param name="gestureName"></param>
        /// <param name="new_val"></param>
        /// <returns></returns>
        public bool setGestureSwitchVal(string gestureName, bool new_val)
        {
            // The engine's bool is returned as-is; setGlobalSwitchVal reuses this path with the
            // GLOBAL name.
            if (IntPtr.Size == 4)
            {
                return NativeCodeManagerCode_x86.SetGestureSwitch(gestureName, new_val);
            }
            else
            {
                return NativeCodeManagerCode_x64.SetGestureSwitch(gestureName, new_val);
            }
        }

        /// <summary>
        /// 获取该手势的开关状态，开
        /// </summary>
        /// <param name="gestureName"></param>
        /// <returns></returns>
        public bool getGestureSwitchVal(string gestureName)
        {
            // Reads the flag straight from the engine, so getGlobalSwitchVal gets the global state
            // through the same call.
            if (IntPtr.Size == 4)
            {
                return NativeCodeManagerCode_x86.GetGestureSwitch(gestureName);
            }
            else
            {
                return NativeCodeManagerCode_x64.GetGestureSwitch(gestureName);
            }
        }

        /// <summary>
        /// 获取手势名称列表
        /// </summary>
        /// <returns></returns>
        public string[] getGestureNameList()
        {


            // A zero return yields null, so callers must test for null before using the list.
            dest.Clear();
            if (IntPtr.Size == 4)
            {
                if (NativeCodeManagerCode_x86.GetAllGestures(dest, dest.Capacity) == 0)
                {
                    return null;
                }
            }
            else
            {
                if (NativeCodeManagerCode_x64.GetAllGestures(dest, dest.Capacity) == 0)
                {
                    return null;
                }
            }
            string gestures = dest.ToString();
            // Names come back comma-separated, e.g. "Circle,Z" becomes {"Circle", "Z"}; an empty
            // buffer still yields a one-element array holding an empty string.
            return gestures.Split(',');
        }

        /// <summary>
        /// 获取该手势对应的活动
        /// </summary>
        /// <param name="gestureName"></param>
        /// <returns></returns>
        public string getAction(string gestureName)
        {
            // Zero from the engine yields ERROR; otherwise the buffer holds the action text, and
            // the NO_ACTION_FOUND sentinel is reported as "NULL".
            uint ret;
            if (IntPtr.Size == 4)
            {
                ret = NativeCodeManagerCode_x86.GetActionOfGesture(gestureName, dest, dest.Capacity);
            }
            else
            {
                ret = NativeCodeManagerCode_x64.GetActionOfGesture(gestureName, dest, dest.Capacity);
            }
            if (ret == 0)
            {
                return ERROR;
            }
            string action = dest.ToString();
            return action.Equals(NO_ACTION_FOUND) ? "NULL" : action;
        }

        /// <summary>
        /// 执行手势对应的活动
        /// </summary>
        /// <param name="gestureName"></param>
        public bool executeAction(string gestureName)
        {
            return true;
        }

        /// <summary>
        /// 为手势添加活动，支持系统活动和程序活动
        /// </summary>
        /// <param name="gesture"></param>
        /// <param name="action"></param>
        /// <returns></returns>
        public bool setGestureToAction(string gesture, string action)
        {
            // Passes the action text to the engine unchanged, which is what lets
            // deleteGestureToActionMap unlink a gesture by storing "NULL".
            if (IntPtr.Size == 4)
            {
                return NativeCodeManagerCode_x86.SetGestureToAction(gesture, action);
            }
            else
            {
                return NativeCodeManagerCode_x64.SetGestureToAction(gesture, action);
            }
        }

        /// <summary>
        /// 删除手势与活动的链接
        /// </summary>
        /// <param name="gesture"></param>
        /// <returns></returns>
        public bool deleteGestureToActionMap(string gesture)
        {
            // Unlinking is expressed as mapping to the literal "NULL", which matches what
            // getAction returns for a gesture without an action.
            return this.setGestureToAction(gesture, "NULL");
        }

        /// <summary>
        /// 获取全局识别开关val
        /// </summary>
        /// <returns></returns>
        public bool getGlobalSwitchVal()
        {
            // The global switch is stored as the switch of the GLOBAL pseudo gesture, so it shares
            // storage and semantics with per-gesture switches.
            return this.getGestureSwitchVal(GLOBAL_SWITCH);
        }

        /// <summary>
        /// 设置全局识别开关val
        /// </summary>
        /// <param name="new_val"></param>
        /// <returns></returns>
        public bool setGlobalSwitchVal(bool new_val)
        {
            // Goes through setGestureSwitchVal with GLOBAL as the name, returning the engine's
            // success flag.
            return this.setGestureSwitchVal(GLOBAL_SWITCH, new_val);
        }


        /// <summary>
        /// 判断name是否已经存在
        /// </summary>
        /// <param name="name"></param>
        /// <returns></returns>
        public bool IsNameExist(string name)
        {
            return true;
        }

        private string GetUtf8FrUtf16(string str)
        {
            Encoding utf16 = Encoding.Unicode; System.Text.Encoding utf8 = System.Text.Encoding.UTF8;

            byte[] utf16Bytes = utf16.GetBytes(str);

            byte[] utf8Bytes = Encoding.Convert(utf16, utf8, utf16Bytes);

            StringBuilder s16 = new StringBuilder();


            foreach (byte ch in utf8Bytes)
            {
                s16.Append(ch);
            }
            Console.WriteLine(str + "->" + s16.ToString());
            Console.WriteLine(Encoding.UTF8.GetString(utf8Bytes));

            return BitConverter.ToString(utf8Bytes);


        }
        /// <summary>
        /// Normalizes the key by removing every hyphen and upper-casing it, e.g. "ab-cd-12" becomes
        /// "ABCD12", then returns the bool from the libKeyVerification import matching the process
        /// bitness.
        /// </summary>
        public static bool check_key(string key, string name, string address)
        {

            key = key.Replace("-", "").ToUpper();

            if (IntPtr.Size == 4)
            {
                return NativeCodeManagerCode_x86._b(key, name, address);
            }
            else
            {
                return NativeCodeManagerCode_x64._b(key, name, address);
            }

        }
        /// <summary>
        /// Record name as Gesture, with data (string format of u,d,l,r,ul....)
        /// </summary>
        /// <param name="name">gesture name</param>
        /// <param name="data">gesture string</param>
        /// <returns></returns>
        public bool AddGesture(string name, string data)
        {
            // Name and data go to the engine unchanged; the bool is the engine's success result
            // and no managed list is updated.
            if (IntPtr.Size == 4)
            {
                return NativeCodeManagerCode_x86.AddOneGesture(name, data);
            }
            else
            {
                return NativeCodeManagerCode_x64.AddOneGesture(name, data);
            }
        }

        /// <summary>
        /// Returns the engine's success flag for removing the named gesture; no managed state
        /// changes.
        /// </summary>
        public bool RemoveUserGesture(string name)
        {
            if (IntPtr.Size == 4)
            {
                return NativeCodeManagerCode_x86.RemoveOneGesture(name);
            }
            else
            {
                return NativeCodeManagerCode_x64.RemoveOneGesture(name);
            }
        }

        public string GetGestureTrack(string name)
        {
            // The engine reports success as a bool here rather than a count; false yields null
            // instead of ERROR, unlike getGestureName and getAction.
            dest.Clear();
            bool ret;
            if (IntPtr.Size == 4)
            {
                ret = NativeCodeManagerCode_x86.getGestureTrack(name, dest, dest.Capacity);
            }
            else
            {
                ret = NativeCodeManagerCode_x64.getGestureTrack(name, dest, dest.Capacity);
            }

            if (ret)
            {
                String track = dest.ToString();
                return track;
            }
            return null;
        }


        /// <returns>key值数组</returns>
        public uint[] getMetroKeyArrary()
        {
            dest.Clear();
            // Stays empty when the engine returns zero, so failure gives an empty array rather
            // than null.
            List<uint> keyList = new List<uint>();
            int ret;
            if (IntPtr.Size == 4)
            {
                ret = NativeCodeManagerCode_x86.GetMetroKeyArrary(dest, dest.Capacity);
            }
            else
            {
                ret = NativeCodeManagerCode_x64.GetMetroKeyArrary(dest, dest.Capacity);
            }
            if (ret != 0)
            {
                string keyStr = dest.ToString();
                // Keys arrive one per line as decimal text, e.g. "12\n34" yields {12, 34};
                // uint.Parse throws on any segment that is not a decimal number within uint range,
                // including an empty one.
                string[] keys = keyStr.Split('\n');
                foreach (string key in keys)
                {
                    keyList.Add(uint.Parse(key));
                }


            }
            return keyList.ToArray();
        }

        /// <summary>
        /// 根据key值获取应用信息
        /// </summary>
        /// <param name="key">key需转为字符串</param>
        /// <returns>应用信息集，若出错则返回null</returns>
        public ActionInfo getMetroAppInfo(uint key, String GroupName)
        {
            // Cleared before the call so the four-line record parsed below comes only from this
            // key.
            dest.Clear();
            int ret;
            if (IntPtr.Size == 4)
            {
                ret = NativeCodeManagerCode_x86.GetMetroAppInfo(key, dest, dest.Capacity);
            }
            else
            {
                ret = NativeCodeManagerCode_x64.GetMetroAppInfo(key, dest, dest.Capacity);
            }
            if (ret != 0)
            {
                string destStr = dest.ToString();
                string[] results = destStr.Split('\n');
                string name = "", desp = "";
                BitmapSource icon = new BitmapImage();
                // Exactly four newline-separated fields are required: name, description, icon path
                // and background color; any other count yields null.
                if (results.Length != 4) return null;
                string iconpath = "";
                uint bgcolor = 0;
                for (int i = 0; i < results.Length; i++)
                {
                    switch (i)
                    {
                        case 0:
                            name = results[i];
                            break;
                        case 1:
                            desp = results[i];
                            break;
                        case 2:
                            iconpath = results[i];
                            break;
                        case 3:
                            // The fourth field must be decimal text that fits a uint, otherwise
                            // uint.Parse throws instead of the method returning null.
                            bgcolor = uint.Parse(results[i]);
                            break;

                    }
                }
                // An empty name or description rejects the whole record even when an icon path and
                // color are present.
                if (name.Length == 0 || desp.Length == 0) { return null; }//名字，描述都不为空

                // Paths of zero or one character skip icon loading and leave the empty BitmapImage
                // created above as the icon.
                if (iconpath.Length > 1)
                {
                    //公共方法，获取本段代码涉及到的部分都未使用dynamic apis  
                    IntPtr bitmapSrc;
                    // The engine renders the icon with the parsed background color and hands back
                    // a GDI bitmap handle.
                    if (IntPtr.Size == 4)
                    {
                        bitmapSrc = NativeCodeManagerCode_x86.GetMetroIcon(iconpath, bgcolor);
                    }
                    else
                    {
                        bitmapSrc = NativeCodeManagerCode_x64.GetMetroIcon(iconpath, bgcolor);
                    }

                    // Converts the native bitmap into a WPF BitmapSource; this must happen before
                    // DeleteObject below, since the handle is no longer valid once released.
                    icon = System.Windows.Interop.Imaging.CreateBitmapSourceFromHBitmap(bitmapSrc, IntPtr.Zero,
                   System.Windows.Int32Rect.Empty, System.Windows.Media.Imaging.BitmapSizeOptions.FromEmptyOptions());

                    // Releases the GDI bitmap handle the engine handed over; the bool result is
                    // not used.
                    bool bRet = Win32.DeleteObject(bitmapSrc);

                }

                // The key's decimal text becomes the action value, tagged as a Metro_APP action
                // under the caller's group name.
                ActionInfo info = new ActionInfo(key.ToString(), desp, ActionInfo.ActionTYpe.Metro_APP, GroupName, name, icon);
                return info;
            }
            return null;
        }

        //增加系统活动，桌面的表现形式为单字符串而非GUID，Metro为UPPER的key值
        //false:添加自定义活动失败，true
        public bool addCustomAction(string actionName, string Value)
        {
            // Forwards name and value as-is; the engine decides success and no managed copy of the
            // action is kept.
            if (IntPtr.Size == 4)
            {
                return NativeCodeManagerCode_x86.AddCustomAction(actionName, Value);
            }
            else
            {
                return NativeCodeManagerCode_x64.AddCustomAction(actionName, Value);
            }
        }

        /// <param name="actionName"></param>
        /// <param name="isMetro"></param>
        /// <returns></returns>
        public bool removeOneCustomeAction(string actionName, bool isMetro)
        {
            return true;
        }

        /// <summary>
        /// 获取文件的Fnv哈希值
        /// </summary>
        /// <param name="path"></param>
        /// <returns></returns>
        public static uint getFnvHash(string path)
        {
            // Hashing is done entirely by the engine on the path it is given; the managed side
            // only selects the library.
            if (IntPtr.Size == 4)
            {
                return NativeCodeManagerCode_x86.GetFnvHash(path);
            }
            else
            {
                return NativeCodeManagerCode_x64.GetFnvHash(path);
            }

        }

        /// <summary>
        /// 获取文件的大图标，失败返回为NULL。没有进行内存的释放
        /// </summary>
        /// <param name="path"></param>
        /// <returns></returns>
        public static IntPtr GetFileLargeIcon(string path)
        {
            if (IntPtr.Size == 4)
            {
                return NativeCodeManagerCode_x86.GetFileLargeIcon(path);
            }
            else
            {
                return NativeCodeManagerCode_x64.GetFileLargeIcon(path);
            }

        }




        /// <summary>
        /// Applies the setting to the engine first, then, if saveToReg is set, stores enable as "1"
        /// or "0" and the key code as decimal text, the exact formats InitTouchCapturerStatus
        /// parses back.
        /// </summary>
        public static void SetHotKey(bool enable, uint keycode, bool saveToReg)
        {
            if (IntPtr.Size == 4)
            {
                NativeCodeManagerCode_x86.SetHotKey(enable, keycode);
            }
            else
            {
                NativeCodeManagerCode_x64.SetHotKey(enable, keycode);
            }
            if (saveToReg)
            {
                Microsoft.Win32.Registry.SetValue(reg_key_val, "HOTKEY_ENABLE", enable ? "1" : "0", Microsoft.Win32.RegistryValueKind.String);
                Microsoft.Win32.Registry.SetValue(reg_key_val, "HOTKEY_KEYCODE", keycode.ToString(), Microsoft.Win32.RegistryValueKind.String);
            }

        }


        /// <summary>
        /// Same apply-then-optionally-persist pattern as SetHotKey, saving the flag as "1" or "0"
        /// under CHARMBAR_ENABLE.
        /// </summary>
        public static void SetCharmBarCptEnable(bool enable, bool saveToReg)
        {

            if (IntPtr.Size == 4)
            {
                NativeCodeManagerCode_x86.SetCharmBarCptEnable(enable);
            }
            else
            {
                NativeCodeManagerCode_x64.SetCharmBarCptEnable(enable);
            }

            if (saveToReg)
                Microsoft.Win32.Registry.SetValue(reg_key_val, "CHARMBAR_ENABLE", enable ? "1" : "0", Microsoft.Win32.RegistryValueKind.String);
        }




        /// <summary>
        /// Restores hotkey and charm-bar capture from the current user's Software\Gesture2Launch
        /// key, falling back to defaults for missing values, and applies them without writing them
        /// back to the registry.
        /// </summary>
        public static void InitTouchCapturerStatus()
        {
            bool bcharm_bar_enable = true;
            bool bhotkey_bar_enable = false;

            // Key.Z maps to virtual-key code 90 (0x5A), the default hotkey when no code is stored.
            uint hotkey_keycode = (uint)System.Windows.Input.KeyInterop.VirtualKeyFromKey(System.Windows.Input.Key.Z);


            // CreateSubKey opens the key if it exists and creates it otherwise, so on first run
            // the reads below find nothing and fall back to their defaults.
            Microsoft.Win32.RegistryKey rk = Microsoft.Win32.Registry.CurrentUser.CreateSubKey("Software\\Gesture2Launch");
            // If a read or uint.Parse throws, the finally block still applies whatever values were
            // read so far, with the initial locals for the rest, and the exception then
            // propagates.
            try
            {

                // Missing values default to "1", so both charm-bar capture and the hotkey start
                // enabled; only the exact text "1" counts as enabled and any other stored text
                // disables.
                string re = rk.GetValue("CHARMBAR_ENABLE", "1").ToString();
                bcharm_bar_enable = re.Equals("1");

                re = rk.GetValue("HOTKEY_ENABLE", "1").ToString();
                bhotkey_bar_enable = re.Equals("1");

                re = rk.GetValue("HOTKEY_KEYCODE", ((uint)System.Windows.Input.KeyInterop.VirtualKeyFromKey(System.Windows.Input.Key.Z)).ToString()).ToString();
                hotkey_keycode = uint.Parse(re);


            }

            finally
            {
                // saveToReg is false because these values were just read from the registry, so
                // writing them back would change nothing.
                SetHotKey(bhotkey_bar_enable, hotkey_keycode, false);

                // When App.is_Basic is set, charm-bar capture is forced off regardless of the
                // stored preference, and the stored value is left untouched.
                if (!App.is_Basic)
                {
                    SetCharmBarCptEnable(bcharm_bar_enable, false);
                }
                else
                {
                    SetCharmBarCptEnable(false, false);
                }

                // Disposed in finally so the registry handle is released even when reading a value
                // throws.
                rk.Dispose();
            }
        }
    }

    /// <summary>
    /// 32-bit P/Invoke declarations for the engine and key verification libraries, used by
    /// NativeCodeManager when IntPtr.Size is 4; every import uses the cdecl convention, and Unicode
    /// marshalling passes strings as UTF-16.
    /// </summary>
    public class NativeCodeManagerCode_x86
    {

        /// <summary>
        /// Receives the gesture data folder and the user configuration folder, in that order, as
        /// built by the NativeCodeManager constructor.
        /// </summary>
        [DllImport("Gesture2LaunchEngine_x86", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Unicode)]
        public static extern void OpenGestureManager(string path, string userpath);


        [DllImport("Gesture2LaunchEngine_x86", CallingConvention = CallingConvention.Cdecl)]
        public static extern void CloseGestureManager();


        /// <summary>
        /// StringBuilder is marshalled as a writable UTF-16 buffer; size receives dest.Capacity, a
        /// count of characters, and a zero return signals failure to the managed wrapper.
        /// </summary>
        [DllImport("Gesture2LaunchEngine_x86", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Unicode)]
        public static extern uint recognizeGesture(string points, StringBuilder ret, int size);

        [DllImport("Gesture2LaunchEngine_x86", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Unicode)]
        public static extern uint GetAllGestures(StringBuilder path, int size);

        /// <summary>
        /// Returns a marshalled bool (a 4-byte BOOL by default) instead of a count, which is why
        /// GetGestureTrack tests it directly.
        /// </summary>
        [DllImport("Gesture2LaunchEngine_x86", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Unicode)]
        public static extern bool getGestureTrack(string gestureName, StringBuilder data, int size);

        [DllImport("Gesture2LaunchEngine_x86", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Unicode)]
        public static extern bool AddOneGesture(string name, string points);

        [DllImport("Gesture2LaunchEngine_x86", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Unicode)]
        public static extern bool RemoveOneGesture(string name);

        [DllImport("Gesture2LaunchEngine_x86", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Unicode)]
        public static extern bool CheckNameExist(string name);


        [DllImport("Gesture2LaunchEngine_x86", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Unicode)]
        public static extern void OpenActionManager(string path);

        [DllImport("Gesture2LaunchEngine_x86", CallingConvention = CallingConvention.Cdecl)]
        public static extern void CloseActionNanager();

        [DllImport("Gesture2LaunchEngine_x86", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Unicode)]
        public static extern bool SetGestureSwitch(string gestureName, bool new_val);

        [DllImport("Gesture2LaunchEngine_x86", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Unicode)]
        public static extern bool GetGestureSwitch(string gestureName);

    

        [DllImport("Gesture2LaunchEngine_x86", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Unicode)]
        public static extern uint GetActionOfGesture(string gestureName, StringBuilder buf, int size);

     
        [DllImport("Gesture2LaunchEngine_x86", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Unicode)]
        public static extern bool ExecuteAction(string gestureName);

      
        [DllImport("Gesture2LaunchEngine_x86", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Unicode)]
        public static extern bool SetGestureToAction(string gestureName, string actionName);


        /// <summary>自定义活动 </summary>
        /// <param name="ActionName">活动名称 </param>
        /// <param name="Value"> 如：shutdown -i -f//指令或路径 </param>

        [DllImport("Gesture2LaunchEngine_x86", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Unicode)]
        public static extern bool AddCustomAction(string ActionName, string Value);


        /// <summary>移除自定义活动 </summary>
        /// <param name="ActionName">活动名称 </param>
        [DllImport("Gesture2LaunchEngine_x86", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Unicode)]
        public static extern bool RemoveOneCustomAction(string ActionName);

 
        /// <summary>
        /// Returns int rather than uint; the wrappers only compare it with zero.
        /// </summary>
        [DllImport("Gesture2LaunchEngine_x86", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Unicode)]
        public static extern int GetMetroKeyArrary(StringBuilder buf, int size);

        [DllImport("Gesture2LaunchEngine_x86", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Unicode)]
        public static extern int GetMetroAppInfo(uint key, StringBuilder buf, int size);




        /// <summary>
        /// Takes no arguments; capture is started through OpenCapturer and stopped through
        /// CloseTouchCaturer or the finalizer.
        /// </summary>
        [DllImport("Gesture2LaunchEngine_x86", CallingConvention = CallingConvention.Cdecl)]
        public static extern void OpenTouchCapturer();


        [DllImport("Gesture2LaunchEngine_x86", CallingConvention = CallingConvention.Cdecl)]
        public static extern void CloseTouchCapturer();


        /// <summary>
        /// Takes the Win32 virtual-key code, e.g. 90 for Z, as produced by KeyInterop in
        /// InitTouchCapturerStatus.
        /// </summary>
        [DllImport("Gesture2LaunchEngine_x86", CallingConvention = CallingConvention.Cdecl)]
        public static extern void SetHotKey(bool enable, uint keycode);





        [DllImport("Gesture2LaunchEngine_x86", CallingConvention = CallingConvention.Cdecl)]
        public static extern void SetCharmBarCptEnable(bool enable);



        [DllImport("libKeyVerification_x86", EntryPoint = "CheckKey_new", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
        public static extern bool _b(string key, string name, string address);








        [DllImport("Gesture2LaunchEngine_x86", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
        public static extern uint GetFnvHash(string path);

        /// <summary>
        /// Returns a GDI bitmap handle that getMetroAppInfo converts to a BitmapSource and then
        /// frees with DeleteObject.
        /// </summary>
        [DllImport("Gesture2LaunchEngine_x86", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
        public static extern IntPtr GetMetroIcon(string path, uint color);


        [DllImport("Gesture2LaunchEngine_x86", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
        public static extern IntPtr GetFileLargeIcon(string path);

    }
    /// <summary>
    /// 64-bit counterpart loaded from the x64 libraries and used whenever IntPtr.Size is not 4; the
    /// wrappers call both classes with the same names and arguments, so their signatures must stay
    /// identical.
    /// </summary>
    public class NativeCodeManagerCode_x64
    {


        [DllImport("Gesture2LaunchEngine_x64", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Unicode)]
        public static extern void OpenGestureManager(string path, string userpath);


        [DllImport("Gesture2LaunchEngine_x64", CallingConvention = CallingConvention.Cdecl)]
        public static extern void CloseGestureManager();


        [DllImport("Gesture2LaunchEngine_x64", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Unicode)]
        public static extern uint recognizeGesture(string points, StringBuilder ret, int size);

        [DllImport("Gesture2LaunchEngine_x64", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Unicode)]
        public static extern uint GetAllGestures(StringBuilder path, int size);

        [DllImport("Gesture2LaunchEngine_x64", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Unicode)]
        public static extern bool getGestureTrack(string gestureName, StringBuilder data, int size);

        [DllImport("Gesture2LaunchEngine_x64", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Unicode)]
        public static extern bool AddOneGesture(string name, string points);

        [DllImport("Gesture2LaunchEngine_x64", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Unicode)]
        public static extern bool RemoveOneGesture(string name);

        [DllImport("Gesture2LaunchEngine_x64", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Unicode)]
        public static extern bool CheckNameExist(string name);


        [DllImport("Gesture2LaunchEngine_x64", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Unicode)]
        public static extern void OpenActionManager(string path);

        [DllImport("Gesture2LaunchEngine_x64", CallingConvention = CallingConvention.Cdecl)]
        public static extern void CloseActionNanager();

        [DllImport("Gesture2LaunchEngine_x64", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Unicode)]
        public static extern bool SetGestureSwitch(string gestureName, bool new_val);

        [DllImport("Gesture2LaunchEngine_x64", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Unicode)]
        public static extern bool GetGestureSwitch(string gestureName);



        [DllImport("Gesture2LaunchEngine_x64", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Unicode)]
        public static extern uint GetActionOfGesture(string gestureName, StringBuilder buf, int size);


        [DllImport("Gesture2LaunchEngine_x64", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Unicode)]
        public static extern bool ExecuteAction(string gestureName);


        [DllImport("Gesture2LaunchEngine_x64", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Unicode)]
        public static extern bool SetGestureToAction(string gestureName, string actionName);


        /// <summary>自定义活动 </summary>
        /// <param name="ActionName">活动名称 </param>
        /// <param name="Value"> 如：shutdown -i -f//指令或路径 </param>

        [DllImport("Gesture2LaunchEngine_x64", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Unicode)]
        public static extern bool AddCustomAction(string ActionName, string Value);

        /// <summary>移除自定义活动 </summary>
        /// <param name="ActionName">活动名称 </param>
        [DllImport("Gesture2LaunchEngine_x64", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Unicode)]
        public static extern bool RemoveOneCustomAction(string ActionName);



        [DllImport("Gesture2LaunchEngine_x64", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Unicode)]
        public static extern int GetMetroKeyArrary(StringBuilder buf, int size);

        [DllImport("Gesture2LaunchEngine_x64", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Unicode)]
        public static extern int GetMetroAppInfo(uint key, StringBuilder buf, int size);




        [DllImport("Gesture2LaunchEngine_x64", CallingConvention = CallingConvention.Cdecl)]
        public static extern void OpenTouchCapturer();


        [DllImport("Gesture2LaunchEngine_x64", CallingConvention = CallingConvention.Cdecl)]
        public static extern void CloseTouchCapturer();



        [DllImport("Gesture2LaunchEngine_x64", CallingConvention = CallingConvention.Cdecl)]
        public static extern void SetHotKey(bool enable, uint keycode);





        [DllImport("Gesture2LaunchEngine_x64", CallingConvention = CallingConvention.Cdecl)]
        public static extern void SetCharmBarCptEnable(bool enable);



        [DllImport("libKeyVerification_x64", EntryPoint = "CheckKey_new", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
        public static extern bool _b(string key, string name, string address);

        [DllImport("Gesture2LaunchEngine_x64", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
        public static extern uint GetFnvHash(string path);
        [DllImport("Gesture2LaunchEngine_x64", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
        public static extern IntPtr GetMetroIcon(string path, uint color);

        [DllImport("Gesture2LaunchEngine_x64", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
        public static extern IntPtr GetFileLargeIcon(string path);


    }
}
