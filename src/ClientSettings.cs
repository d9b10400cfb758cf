/*
 * Holds the client's options and account list, stored as XML under the user's application data
 * folder. Load returns defaults when no file exists. Save writes the whole object and creates the
 * folder first. Apply pushes the proxy choice into WebRequest.DefaultWebProxy and adds or removes
 * the per-user Run registry entry. Loading or saving alone changes nothing in effect, so callers
 * pair Save with Apply.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Net;
using System.Reflection;
using System.Xml.Serialization;
using Microsoft.Win32;

namespace Pithos.Client.WPF
{
    public class ClientSettings
    {
        private const string AppName = "Pithos.Client.WPF";
        private static readonly XmlSerializer Serializer = new XmlSerializer(typeof(ClientSettings));

        /// <summary>
        /// This is public and writable so another location can be set before Load or Save; the
        /// tests point it at a temporary folder.
        /// </summary>
        public static string SettingsFile = Path.Combine(
            Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), AppName, "Settings.xml");

        /// <summary>
        /// The initialisers give the defaults for a new object and for any element absent from the
        /// file, because XmlSerializer only sets the elements it reads.
        /// </summary>
        public bool ShowDesktopNotifications { get; set; } = true;
        public bool StartOnSystemStartup { get; set; }
        public bool UseDefaultProxy { get; set; } = true;
        public bool UseNoProxy { get; set; }
        public bool UseManualProxy { get; set; }
        public string ProxyServer { get; set; }
        public int ProxyPort { get; set; }
        public bool ProxyAuthentication { get; set; }
        public string ProxyUsername { get; set; }
        public string ProxyPassword { get; set; }
        public string ProxyDomain { get; set; }
        public int PollingInterval { get; set; } = 10;
        public int HashingParallelism { get; set; } = 1;
        public int StartupDelay { get; set; }
        public ObservableCollection<AccountSettings> Accounts { get; set; } = new ObservableCollection<AccountSettings>();

        public static ClientSettings Load()
        {
            if (!File.Exists(SettingsFile)) return new ClientSettings();
            using (var stream = File.OpenRead(SettingsFile))
                return (ClientSettings)Serializer.Deserialize(stream);
        }

        public void Save()
        {
            Directory.CreateDirectory(Path.GetDirectoryName(SettingsFile));
            using (var stream = File.Create(SettingsFile))
                Serializer.Serialize(stream, this);
        }

        public void Apply()
        {
            // A manual proxy takes precedence over the other flags. Otherwise UseNoProxy gives no
            // proxy, and any other combination gives the system proxy, because Apply never reads
            // UseDefaultProxy. Credentials are attached only when ProxyAuthentication is set.
            if (UseManualProxy)
                WebRequest.DefaultWebProxy = new WebProxy(ProxyServer, ProxyPort)
                {
                    Credentials = ProxyAuthentication ? new NetworkCredential(ProxyUsername, ProxyPassword, ProxyDomain) : null
                };
            else
                WebRequest.DefaultWebProxy = UseNoProxy ? null : WebRequest.GetSystemWebProxy();

            // CreateSubKey opens the Run key, or creates it if it is missing. The path is quoted
            // so that a location with spaces still starts. DeleteValue with false does not throw
            // when the entry is already absent.
            using (var run = Registry.CurrentUser.CreateSubKey(@"Software\Microsoft\Windows\CurrentVersion\Run"))
            {
                if (StartOnSystemStartup) run.SetValue(AppName, "\"" + Assembly.GetExecutingAssembly().Location + "\"");
                else run.DeleteValue(AppName, false);
            }
        }
    }

    /// <summary>
    /// Describes one synced account. StorageClient builds its requests from ServerUrl, AccountName
    /// and ApiKey, and SelectiveFolders holds slash-separated folder paths chosen in the selective
    /// sync dialog.
    /// </summary>
    public class AccountSettings
    {
        public string ServerUrl { get; set; }
        public string DisplayName { get; set; }
        public string AccountName { get; set; }
        public string ApiKey { get; set; }
        public string RootPath { get; set; }
        public bool IsActive { get; set; }
        public bool SelectiveSyncEnabled { get; set; }
        public List<string> SelectiveFolders { get; set; } = new List<string>();
    }
}
