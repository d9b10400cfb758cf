/*
 * Exercises the view models end to end against the StorageServer program. The static constructor
 * starts it once, on the ServerUrl from the test configuration, serving a fresh temporary folder,
 * and redirects the settings file into that folder. Files placed there become server content; the
 * update and feedback tests use version.txt and feedback.txt at its root. Several tests change
 * process-wide state such as the default proxy, the Run registry value, the log level and the
 * process priority.
 */
using System;
using System.Configuration;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Security;
using System.Threading;
using log4net;
using log4net.Core;
using log4net.Repository.Hierarchy;
using Microsoft.Win32;
using Pithos.Client.WPF.Preferences;
using Pithos.Client.WPF.SelectiveSynch;
using Pithos.ViewModels;
using Xunit;

namespace Pithos.Client.WPF.Tests
{
    public class WindowTests
    {
        private static readonly string ServerUrl = ConfigurationManager.AppSettings["ServerUrl"];
        private static readonly string Folder = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"));

        static WindowTests()
        {
            Directory.CreateDirectory(Folder);
            // HttpListener prefixes must end with a slash, hence the added one. Every login is
            // answered with the account name tester.
            StorageServer.Program.Start(Folder, ServerUrl + "/", "tester");
            // This is set before any test creates a view model, so no test reads or writes the
            // real settings file.
            ClientSettings.SettingsFile = Path.Combine(Folder, "settings.xml");
        }

        /// <summary>
        /// Builds an account's server-side tree under Folder/name. Each argument may be nested, so
        /// "documents/old" creates both levels. A note.txt file is added so that listings contain a
        /// file entry, which ListFolders must skip.
        /// </summary>
        private static AccountSettings StoredAccount(string name, params string[] folders)
        {
            foreach (var folder in folders) Directory.CreateDirectory(Path.Combine(Folder, name, folder));
            File.WriteAllText(Path.Combine(Folder, name, "note.txt"), "");
            return new AccountSettings { ServerUrl = ServerUrl, AccountName = name, ApiKey = "key" };
        }

        /// <summary>
        /// Reads the value that Apply writes; it is null once Apply has deleted the entry.
        /// </summary>
        private static object RunValue() =>
            Registry.CurrentUser.OpenSubKey(@"Software\Microsoft\Windows\CurrentVersion\Run").GetValue("Pithos.Client.WPF");

        [Fact]
        public void AboutShowsVersionsAndTheLatestOne()
        {
            File.WriteAllText(Path.Combine(Folder, "version.txt"), "9.8.7\n");
            var about = new AboutViewModel();
            Assert.Equal("1.0.0.0", about.Version);
            Assert.NotEmpty(about.AssemblyVersions);

            // The trailing newline written to version.txt checks that CheckForUpdates trims the
            // reply.
            about.CheckForUpdates();
            Assert.Equal("9.8.7", about.LatestVersion);
        }

        [Fact]
        public void FeedbackSendsMessageAndData()
        {
            new FeedbackViewModel { Message = "It works", Data = "log line" }.Send();

            // The server appends POST bodies to the target file, so the expected text is exactly
            // one send.
            Assert.Equal("It works\nlog line\n", File.ReadAllText(Path.Combine(Folder, "feedback.txt")));
        }

        [Fact]
        public void ApplyKeepsAndAppliesOptionsWhileCancelDropsThem()
        {
            // The options are set on the loaded Settings through the initialiser, and ApplyChanges
            // both saves them and puts them into effect.
            new PreferencesViewModel
            {
                Settings =
                {
                    PollingInterval = 42, UseDefaultProxy = false, UseManualProxy = true, ProxyServer = "proxy.test",
                    ProxyPort = 3128, ProxyAuthentication = true, ProxyPassword = "secret", StartOnSystemStartup = true
                }
            }.ApplyChanges();

            var proxy = (WebProxy)WebRequest.DefaultWebProxy;
            // A WebProxy built from a host and a port gets an http address with a trailing slash.
            Assert.Equal(new Uri("http://proxy.test:3128/"), proxy.Address);
            Assert.Equal("secret", ((NetworkCredential)proxy.Credentials).Password);
            Assert.NotNull(RunValue());

            // This second instance's edit is rejected and never saved, so a third instance reloads
            // 42 from the file.
            new PreferencesViewModel { Settings = { PollingInterval = 7 } }.RejectChanges();
            var preferences = new PreferencesViewModel();
            Assert.Equal(42, preferences.Settings.PollingInterval);

            preferences.Settings.UseManualProxy = false;
            preferences.Settings.UseNoProxy = true;
            preferences.Settings.StartOnSystemStartup = false;
            preferences.SaveChanges();
            // With the manual proxy off, UseNoProxy makes Apply clear the default proxy.
            Assert.Null(WebRequest.DefaultWebProxy);
            Assert.Null(RunValue());
        }

        [Fact]
        public void AccountsAreAddedRefreshedAndRemoved()
        {
            var preferences = new PreferencesViewModel();
            // Each login returns the name tester with a new token, which is why RefreshApiKey
            // below gets a different key.
            preferences.AddAccount();
            var account = preferences.CurrentAccount;
            var token = account.ApiKey;
            Assert.Equal("tester", account.AccountName);
            Assert.Contains(account, preferences.Accounts);
            // Removes the Documents folder that AddAccount created, so the run leaves nothing
            // behind.
            Directory.Delete(account.RootPath);

            preferences.RefreshApiKey();
            Assert.NotEqual(token, account.ApiKey);

            preferences.RemoveAccount();
            Assert.DoesNotContain(account, preferences.Accounts);
        }

        [Fact]
        public void AccountContainersAreListedAndWipedAndItsCacheCleared()
        {
            // The account's server data lives in Folder/wiped, while its local root is
            // Folder/local with a nested cache.
            var root = Path.Combine(Folder, "local");
            Directory.CreateDirectory(Path.Combine(root, ".cache", "chunks"));
            var account = StoredAccount("wiped", "photos", "documents/old");
            account.RootPath = root;
            var preferences = new PreferencesViewModel { CurrentAccount = account };

            // Only top-level folders appear, in the server's sorted order; note.txt and the nested
            // old folder are left out.
            Assert.Equal("documents, photos", preferences.Account.Containers);
            preferences.WipeAccount();
            // Only directories are checked, because note.txt is not a container and WipeAccount
            // leaves it in place.
            Assert.Empty(Directory.GetDirectories(Path.Combine(Folder, "wiped")));

            preferences.ClearAccountCache();
            Assert.Empty(Directory.GetDirectories(root));
        }

        [Fact]
        public void AdvancedSwitchesTakeEffectForThisRun()
        {
            // Each switch acts on process-wide state, so the test reads the state back from
            // log4net, ServicePointManager and the current process instead of from the view model.
            var preferences = new PreferencesViewModel { DebugLoggingEnabled = true };
            var root = ((Hierarchy)LogManager.GetRepository()).Root;
            Assert.Equal(Level.Debug, root.Level);
            preferences.DebugLoggingEnabled = false;
            Assert.Equal(Level.Info, root.Level);

            preferences.IgnoreCertificateErrors = true;
            // The installed callback must accept a certificate even when the chain has errors.
            Assert.True(ServicePointManager.ServerCertificateValidationCallback(null, null, null, SslPolicyErrors.RemoteCertificateChainErrors));
            preferences.IgnoreCertificateErrors = false;
            Assert.Null(ServicePointManager.ServerCertificateValidationCallback);

            preferences.Idle();
            Assert.Equal(ProcessPriorityClass.Idle, Process.GetCurrentProcess().PriorityClass);
            preferences.Low();
            Assert.Equal(ProcessPriorityClass.BelowNormal, Process.GetCurrentProcess().PriorityClass);
            // Ends on Normal so later tests run at normal priority.
            preferences.Normal();
            Assert.Equal(ProcessPriorityClass.Normal, Process.GetCurrentProcess().PriorityClass);
        }

        [Fact]
        public void SelectiveSyncLoadsTheFolderTreeAndStoresCheckedFolders()
        {
            // documents/reports is stored as selected, so it must come back checked two levels
            // deep.
            var account = StoredAccount("synched", "documents/reports/2026", "photos");
            account.SelectiveFolders.Add("documents/reports");
            var synch = new SelectiveSynchViewModel(account);

            ((Caliburn.Micro.IActivate)synch).Activate();

            // Activation runs OnInitialize, which loads the tree on a worker thread; the test
            // waits up to ten seconds for IsBusy to clear.
            Assert.True(SpinWait.SpinUntil(() => !synch.IsBusy, 10000));
            Assert.Equal(new[] { "documents", "photos" }, synch.RootNodes.Select(node => node.Path));
            var reports = Assert.Single(synch.RootNodes[0].Directories);
            Assert.True(reports.IsChecked);
            Assert.Equal("documents/reports/2026", Assert.Single(reports.Directories).Path);

            // Checking photos and then rejecting must leave SelectiveFolders unchanged. Saving
            // afterwards collects the checked nodes in the order Load added them, deepest first,
            // which yields documents/reports and then photos.
            synch.RootNodes[1].IsChecked = true;
            synch.RejectChanges();
            Assert.Equal(new[] { "documents/reports" }, account.SelectiveFolders);
            synch.SaveChanges();
            Assert.Equal(new[] { "documents/reports", "photos" }, account.SelectiveFolders);
        }
    }
}
