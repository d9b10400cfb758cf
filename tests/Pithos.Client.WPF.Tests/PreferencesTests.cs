using System;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Security;
using log4net;
using log4net.Core;
using log4net.Repository.Hierarchy;
using Microsoft.Win32;
using Pithos.Client.WPF.Preferences;
using Xunit;

namespace Pithos.Client.WPF.Tests
{
    [Collection("Server")]
    public class PreferencesTests
    {
        private static object RunValue()
        {
            using (var run = Registry.CurrentUser.CreateSubKey(@"Software\Microsoft\Windows\CurrentVersion\Run"))
                return run.GetValue("Pithos.Client.WPF");
        }

        [Fact]
        public void ApplyKeepsAndAppliesOptionsWhileCancelDropsThem()
        {
            var preferences = new PreferencesViewModel();
            var settings = preferences.Settings;
            settings.PollingInterval = 42;
            settings.UseDefaultProxy = false;
            settings.UseManualProxy = true;
            settings.ProxyServer = "proxy.test";
            settings.ProxyPort = 3128;
            settings.ProxyAuthentication = true;
            settings.ProxyUsername = "user";
            settings.ProxyPassword = "secret";
            settings.StartOnSystemStartup = true;
            preferences.ApplyChanges();

            var proxy = (WebProxy)WebRequest.DefaultWebProxy;
            Assert.Equal(new Uri("http://proxy.test:3128/"), proxy.Address);
            Assert.Equal("secret", ((NetworkCredential)proxy.Credentials).Password);
            Assert.NotNull(RunValue());

            preferences = new PreferencesViewModel();
            Assert.Equal(42, preferences.Settings.PollingInterval);
            preferences.Settings.PollingInterval = 7;
            preferences.RejectChanges();

            preferences = new PreferencesViewModel();
            Assert.Equal(42, preferences.Settings.PollingInterval);
            preferences.Settings.UseManualProxy = false;
            preferences.Settings.UseNoProxy = true;
            preferences.Settings.StartOnSystemStartup = false;
            preferences.SaveChanges();

            Assert.Null(WebRequest.DefaultWebProxy);
            Assert.Null(RunValue());
        }

        [Fact]
        public void AccountsAreAddedRefreshedAndRemoved()
        {
            var preferences = new PreferencesViewModel();
            preferences.AddAccount();

            var account = preferences.CurrentAccount;
            Assert.Equal(ServerFixture.Account, account.AccountName);
            Assert.Contains(account, preferences.Accounts);
            Assert.True(Directory.Exists(account.RootPath));
            Directory.Delete(account.RootPath);
            var token = account.ApiKey;
            preferences.RefreshApiKey();
            Assert.NotEqual(token, account.ApiKey);

            preferences.RemoveAccount();
            Assert.DoesNotContain(account, preferences.Accounts);
        }

        [Fact]
        public void ContainersAreListedAndWiped()
        {
            var preferences = new PreferencesViewModel { CurrentAccount = ServerFixture.StoredAccount("wiped") };
            var storage = Path.Combine(ServerFixture.Folder, "wiped");
            Directory.CreateDirectory(Path.Combine(storage, "photos"));
            Directory.CreateDirectory(Path.Combine(storage, "documents", "old"));
            File.WriteAllText(Path.Combine(storage, "note.txt"), "");

            Assert.Equal("documents, photos", preferences.Account.Containers);
            preferences.WipeAccount();
            Assert.Empty(Directory.GetDirectories(storage));
        }

        [Fact]
        public void ClearAccountCacheDeletesOnlyTheCache()
        {
            var root = Path.Combine(ServerFixture.Folder, "local");
            Directory.CreateDirectory(Path.Combine(root, ".cache", "chunks"));
            var preferences = new PreferencesViewModel { CurrentAccount = new AccountSettings { RootPath = root } };

            preferences.ClearAccountCache();

            Assert.False(Directory.Exists(Path.Combine(root, ".cache")));
            Assert.True(Directory.Exists(root));
        }

        [Fact]
        public void AdvancedSwitchesTakeEffectForThisRun()
        {
            var preferences = new PreferencesViewModel { DebugLoggingEnabled = true };
            Assert.Equal(Level.Debug, ((Hierarchy)LogManager.GetRepository()).Root.Level);
            preferences.DebugLoggingEnabled = false;
            Assert.Equal(Level.Info, ((Hierarchy)LogManager.GetRepository()).Root.Level);

            preferences.IgnoreCertificateErrors = true;
            Assert.True(ServicePointManager.ServerCertificateValidationCallback(null, null, null, SslPolicyErrors.RemoteCertificateNameMismatch));
            preferences.IgnoreCertificateErrors = false;
            Assert.Null(ServicePointManager.ServerCertificateValidationCallback);

            preferences.Idle();
            Assert.Equal(ProcessPriorityClass.Idle, Process.GetCurrentProcess().PriorityClass);
            preferences.Low();
            Assert.Equal(ProcessPriorityClass.BelowNormal, Process.GetCurrentProcess().PriorityClass);
            preferences.Normal();
            Assert.Equal(ProcessPriorityClass.Normal, Process.GetCurrentProcess().PriorityClass);
        }
    }
}
