using System.IO;
using Pithos.ViewModels;
using Xunit;

namespace Pithos.Client.WPF.Tests
{
    [Collection("Server")]
    public class ShellTests
    {
        [Fact]
        public void AboutShowsVersionsAndTheLatestOne()
        {
            File.WriteAllText(Path.Combine(ServerFixture.Folder, "version.txt"), "9.8.7\n");
            var about = new AboutViewModel();
            Assert.Equal(typeof(AboutViewModel).Assembly.GetName().Version.ToString(), about.Version);
            Assert.NotEmpty(about.AssemblyVersions);

            about.CheckForUpdates();

            Assert.Equal("9.8.7", about.LatestVersion);
        }

        [Fact]
        public void FeedbackSendsMessageAndData()
        {
            var feedback = new FeedbackViewModel { Message = "It works", Data = "log line" };

            feedback.Send();

            var sent = File.ReadAllText(Path.Combine(ServerFixture.Folder, "feedback.txt"));
            Assert.Contains("It works", sent);
            Assert.Contains("log line", sent);
        }
    }
}
