// Stand-in for the Windows Script Host COM library (IWshRuntimeLibrary), which can't be referenced
// in this build. CreateShortcut reads the .lnk file itself, in the Shell Link binary format, and
// TargetPath is the path of the link's target, "" when the link names none.
using System;
using System.IO;
using System.Text;

namespace IWshRuntimeLibrary
{
    public interface IWshShortcut
    {
        string TargetPath { get; }
    }

    public class WshShell
    {
        public object CreateShortcut(string PathLink)
        {
            return new WshShortcut(File.ReadAllBytes(PathLink));
        }
    }

    class WshShortcut : IWshShortcut
    {
        // LinkFlags of the header.
        const uint HasLinkTargetIDList = 0x1;
        const uint HasLinkInfo = 0x2;
        const uint IsUnicode = 0x80;
        const uint HasExpString = 0x200;
        const uint EnvironmentVariableDataBlock = 0xA0000001;

        private string targetPath = "";

        public string TargetPath { get { return targetPath; } }

        /// <summary>
        /// Walks header, LinkTargetIDList, LinkInfo, StringData and ExtraData in file order. The
        /// path comes from LinkInfo; an environment-variable target, when the link has one, wins.
        /// </summary>
        public WshShortcut(byte[] lnk)
        {
            uint flags = BitConverter.ToUInt32(lnk, 0x14);
            int pos = BitConverter.ToInt32(lnk, 0);
            if ((flags & HasLinkTargetIDList) != 0)
            {
                pos += 2 + BitConverter.ToUInt16(lnk, pos);
            }
            if ((flags & HasLinkInfo) != 0)
            {
                targetPath = LinkInfoPath(lnk, pos);
                pos += BitConverter.ToInt32(lnk, pos);
            }
            // Name, relative path, working folder, arguments and icon location: counted strings
            // flagged by the bits 0x4 to 0x40.
            for (uint bit = 0x4; bit <= 0x40; bit <<= 1)
            {
                if ((flags & bit) != 0)
                {
                    pos += 2 + BitConverter.ToUInt16(lnk, pos) * ((flags & IsUnicode) != 0 ? 2 : 1);
                }
            }
            while (pos + 8 <= lnk.Length)
            {
                int blockSize = BitConverter.ToInt32(lnk, pos);
                if (blockSize < 8)
                {
                    break;
                }
                if ((flags & HasExpString) != 0 && BitConverter.ToUInt32(lnk, pos + 4) == EnvironmentVariableDataBlock)
                {
                    // TargetAnsi takes 260 bytes after the block's 8-byte head; TargetUnicode follows.
                    targetPath = Environment.ExpandEnvironmentVariables(ReadString(lnk, pos + 8 + 260, true));
                }
                pos += blockSize;
            }
        }

        private static string LinkInfoPath(byte[] lnk, int info)
        {
            bool unicode = BitConverter.ToInt32(lnk, info + 4) >= 0x24;
            uint infoFlags = BitConverter.ToUInt32(lnk, info + 8);
            string suffix = unicode
                ? ReadString(lnk, info + BitConverter.ToInt32(lnk, info + 0x20), true)
                : ReadString(lnk, info + BitConverter.ToInt32(lnk, info + 0x18), false);
            if ((infoFlags & 0x1) != 0)
            {
                // VolumeIDAndLocalBasePath: the local base path with the common suffix appended.
                string basePath = unicode
                    ? ReadString(lnk, info + BitConverter.ToInt32(lnk, info + 0x1C), true)
                    : ReadString(lnk, info + BitConverter.ToInt32(lnk, info + 0x10), false);
                return basePath + suffix;
            }
            if ((infoFlags & 0x2) != 0)
            {
                // CommonNetworkRelativeLinkAndPathSuffix: the UNC share name, then the suffix.
                int network = info + BitConverter.ToInt32(lnk, info + 0x14);
                string netName = ReadString(lnk, network + BitConverter.ToInt32(lnk, network + 8), false);
                return suffix.Length == 0 ? netName : netName + "\\" + suffix;
            }
            return "";
        }

        /// <summary>
        /// A NUL-terminated string: UTF-16 or the system's ANSI code page.
        /// </summary>
        private static string ReadString(byte[] data, int offset, bool unicode)
        {
            int end = offset;
            if (unicode)
            {
                while (data[end] != 0 || data[end + 1] != 0) end += 2;
                return Encoding.Unicode.GetString(data, offset, end - offset);
            }
            while (data[end] != 0) end++;
            return Encoding.Default.GetString(data, offset, end - offset);
        }
    }
}
