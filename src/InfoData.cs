/*
 * Serializable record of a version string, description and download link; the second constructor
 * fills all three, storing the Version as its ToString() text.
 */
using System;

namespace Gesture2Launch
{
    [Serializable]
    public class InfoData
    {
        public string VersionInfo { set; get; }
        public string Description { set; get; }
        public string DownloadLink { set; get; }

        public InfoData()
        {
        }

        public InfoData(Version version, string des, string url)
        {
            VersionInfo = version.ToString();
            Description = des;
            DownloadLink = url;
        }
    }
}
