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
        }
    }

    [CollectionDefinition("Server")]
    public class ServerCollection : ICollectionFixture<ServerFixture>
    {
    }
}
