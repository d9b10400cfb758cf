/*
 * Supplies the About window. Version, bitness, release time and loaded assembly versions are
 * computed on each read, and the latest version is fetched on demand from the UpdateUrl app
 * setting.
 */
using System;
using System.Collections;
using System.Configuration;
using System.IO;
using System.Linq;
using System.Net;
using System.Reflection;
using Caliburn.Micro;

namespace Pithos.ViewModels
{
    public class AboutViewModel : Screen
    {
        private string _latestVersion;

        public string Version => Assembly.GetExecutingAssembly().GetName().Version.ToString();

        public string Bits => Environment.Is64BitProcess ? "64 bit" : "32 bit";

        /// <summary>
        /// Reads the last write time of the executing assembly's file, so copying or rebuilding
        /// that file changes it.
        /// </summary>
        public DateTime Released => File.GetLastWriteTime(Assembly.GetExecutingAssembly().Location);

        /// <summary>
        /// Lists the name and version of each assembly loaded so far.
        /// </summary>
        public IList AssemblyVersions => AppDomain.CurrentDomain.GetAssemblies()
            .Select(assembly => assembly.GetName()).Select(name => new { name.Name, name.Version }).ToList();

        public string LatestVersion
        {
            get { return _latestVersion; }
            set
            {
                _latestVersion = value;
                NotifyOfPropertyChange(() => LatestVersion);
            }
        }

        /// <summary>
        /// A blocking request whose whole reply, trimmed, becomes LatestVersion; the setter then
        /// notifies the view.
        /// </summary>
        public void CheckForUpdates()
        {
            using (var client = new WebClient())
                LatestVersion = client.DownloadString(ConfigurationManager.AppSettings["UpdateUrl"]).Trim();
        }

        public void CloseAbout()
        {
            TryClose();
        }
    }
}
