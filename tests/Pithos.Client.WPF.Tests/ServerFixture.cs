using System;
using System.Configuration;
using System.IO;
using Xunit;

namespace Pithos.Client.WPF.Tests
{
    public class ServerFixture
    {
        public const string Account = "tester";
        public static readonly string Folder = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"));

        public ServerFixture()
        {
            Directory.CreateDirectory(Path.Combine(Folder, Account));
            StorageServer.Program.Start(Folder, ConfigurationManager.AppSettings["ServerUrl"] + "/", Account);
            ClientSettings.SettingsFile = Path.Combine(Folder, "settings.xml");
        }

        public static AccountSettings StoredAccount(string name)
        {
            Directory.CreateDirectory(Path.Combine(Folder, name));
            return new AccountSettings { ServerUrl = ConfigurationManager.AppSettings["ServerUrl"], AccountName = name, ApiKey = "key" };
        }
    }

    [CollectionDefinition("Server")]
    public class ServerCollection : ICollectionFixture<ServerFixture>
    {
    }
}
