/*
 * Backs the preferences window. Each instance edits its own freshly loaded ClientSettings, so
 * edits stay in memory until ApplyChanges or SaveChanges writes and applies them, and
 * RejectChanges simply closes the window and drops them. Account actions work on CurrentAccount
 * and reach the server through StorageClient. The advanced switches (log level, certificate
 * checking, process priority) change process-wide state immediately and are not saved.
 */
using System;
using System.Collections.ObjectModel;
using System.Configuration;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Security;
using System.Runtime.InteropServices;
using Caliburn.Micro;
using Pithos.Client.WPF.SelectiveSynch;
using log4net.Appender;
using log4net.Core;
using log4net.Layout;
using log4net.Repository.Hierarchy;
using Forms = System.Windows.Forms;
using LogManager = log4net.LogManager;

namespace Pithos.Client.WPF.Preferences
{
    public class PreferencesViewModel : Screen
    {
        private AccountSettings _currentAccount;

        /// <summary>
        /// This is loaded once per view model. Because the property is get-only, an object
        /// initialiser can still set its members, as the tests do.
        /// </summary>
        public ClientSettings Settings { get; } = ClientSettings.Load();

        public ObservableCollection<AccountSettings> Accounts => Settings.Accounts;

        public AccountSettings CurrentAccount
        {
            get { return _currentAccount; }
            // The setter also raises a change for Account, because Account is computed from
            // CurrentAccount. Other methods assign the same object again just to refresh the
            // bindings.
            set
            {
                _currentAccount = value;
                NotifyOfPropertyChange(() => CurrentAccount);
                NotifyOfPropertyChange(() => Account);
            }
        }

        /// <summary>
        /// Builds a new StorageClient on every read, so it reflects the account's current fields.
        /// It is null while no account is selected.
        /// </summary>
        public StorageClient Account => CurrentAccount == null ? null : new StorageClient(CurrentAccount);

        public int StartupDelay
        {
            get { return Settings.StartupDelay; }
            set { Settings.StartupDelay = value; }
        }

        public bool DebugLoggingEnabled
        {
            // Only the Debug level counts as enabled. Switching it off sets Info rather than
            // restoring the configured level.
            get { return Root.Level == Level.Debug; }
            set { Root.Level = value ? Level.Debug : Level.Info; }
        }

        public bool IgnoreCertificateErrors
        {
            // Any non-null callback counts as ignoring errors. The callback installed here accepts
            // every certificate, and null restores default validation.
            get { return ServicePointManager.ServerCertificateValidationCallback != null; }
            set { ServicePointManager.ServerCertificateValidationCallback = value ? (s, c, ch, e) => true : (RemoteCertificateValidationCallback)null; }
        }

        private static Logger Root => ((Hierarchy)LogManager.GetRepository()).Root;

        public void SaveChanges()
        {
            ApplyChanges();
            TryClose();
        }

        /// <summary>
        /// Writes the file first and then applies the proxy and startup settings; SaveChanges does
        /// the same and then closes the window.
        /// </summary>
        public void ApplyChanges()
        {
            Settings.Save();
            Settings.Apply();
        }

        public void RejectChanges()
        {
            TryClose();
        }

        /// <summary>
        /// Signs in at the ServerUrl app setting and splits the reply into the account name and
        /// then the key. A reply of "tester abc" gives AccountName tester, ApiKey abc and a folder
        /// Documents\tester, which is created at once. The new account becomes current, but the
        /// list is only saved by a later ApplyChanges or SaveChanges.
        /// </summary>
        public void AddAccount()
        {
            var serverUrl = ConfigurationManager.AppSettings["ServerUrl"];
            var credentials = StorageClient.SignIn(serverUrl);
            var account = new AccountSettings
            {
                ServerUrl = serverUrl,
                AccountName = credentials[0],
                ApiKey = credentials[1],
                RootPath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments), credentials[0]),
                IsActive = true
            };
            Directory.CreateDirectory(account.RootPath);
            Accounts.Add(account);
            CurrentAccount = account;
        }

        public void RemoveAccount()
        {
            // Only removes the account from the in-memory list; its local folder is left on disk.
            Accounts.Remove(CurrentAccount);
        }

        public void RefreshApiKey()
        {
            CurrentAccount.ApiKey = StorageClient.SignIn(CurrentAccount.ServerUrl)[1];
            // Assigning the same account again raises change notifications so the view shows the
            // new key.
            CurrentAccount = CurrentAccount;
        }

        public void SelectiveSyncFolders()
        {
            IoC.Get<IWindowManager>().ShowDialog(new SelectiveSynchViewModel(CurrentAccount));
        }

        /// <summary>
        /// Moves the local folder into the chosen parent and keeps its last path segment. It then
        /// saves at once so the stored RootPath matches the disk; that save also writes every other
        /// pending edit. Cancelling the dialog changes nothing.
        /// </summary>
        public void MoveAccountFolder()
        {
            using (var dialog = new Forms.FolderBrowserDialog())
            {
                if (dialog.ShowDialog() != Forms.DialogResult.OK) return;
                var newPath = Path.Combine(dialog.SelectedPath, Path.GetFileName(CurrentAccount.RootPath));
                Directory.Move(CurrentAccount.RootPath, newPath);
                CurrentAccount.RootPath = newPath;
            }
            CurrentAccount = CurrentAccount;
            Settings.Save();
        }

        public void ClearAccountCache()
        {
            var cache = Path.Combine(CurrentAccount.RootPath, ".cache");
            // The delete is recursive, and it is skipped when no .cache folder exists.
            if (Directory.Exists(cache)) Directory.Delete(cache, true);
        }

        public void OpenLogPath()
        {
            // Opens the folder of the first log4net FileAppender; First throws if the
            // configuration has none.
            var appender = LogManager.GetRepository().GetAppenders().OfType<FileAppender>().First();
            Process.Start(Path.GetDirectoryName(appender.File));
        }

        public void OpenLogConsole()
        {
            // AllocConsole gives the process a console window, and a console appender on the root
            // logger then echoes all log output there.
            AllocConsole();
            Root.AddAppender(new ConsoleAppender { Layout = new SimpleLayout() });
        }

        public void WipeAccount()
        {
            // Deletes every top-level container the server lists for the account, then raises a
            // change for Account so bound views such as the container list read it again.
            foreach (var container in Account.ListFolders(""))
                Account.Delete(container);
            NotifyOfPropertyChange(() => Account);
        }

        /// <summary>
        /// Tells the shell that file associations changed, which makes Explorer redraw icons and
        /// their overlays.
        /// </summary>
        public void RefreshOverlays()
        {
            SHChangeNotify(0x08000000, 0, IntPtr.Zero, IntPtr.Zero); // SHCNE_ASSOCCHANGED
        }

        /// <summary>
        /// These three methods set the priority of the whole process for the current run only.
        /// </summary>
        public void Idle()
        {
            Process.GetCurrentProcess().PriorityClass = ProcessPriorityClass.Idle;
        }

        public void Low()
        {
            Process.GetCurrentProcess().PriorityClass = ProcessPriorityClass.BelowNormal;
        }

        public void Normal()
        {
            Process.GetCurrentProcess().PriorityClass = ProcessPriorityClass.Normal;
        }

        [DllImport("kernel32.dll")]
        private static extern bool AllocConsole();

        [DllImport("shell32.dll")]
        private static extern void SHChangeNotify(int eventId, uint flags, IntPtr item1, IntPtr item2);
    }
}
