/*
 * Makes blocking HTTP calls for one account (sign-in, folder listing, deletion). Paths are
 * relative to ServerUrl/AccountName/, and the API key is sent in an X-Auth-Token header.
 */
using System.Linq;
using System.Net;

namespace Pithos.Client.WPF
{
    public class StorageClient
    {
        private readonly AccountSettings _account;

        public StorageClient(AccountSettings account)
        {
            _account = account;
        }

        public string Containers => string.Join(", ", ListFolders(""));

        /// <summary>
        /// This is static because it runs before an account exists. It splits the /login reply on
        /// spaces.
        /// </summary>
        public static string[] SignIn(string serverUrl)
        {
            using (var client = new WebClient())
                return client.DownloadString(serverUrl.TrimEnd('/') + "/login").Split(' ');
        }

        /// <summary>
        /// Keeps only the lines that end in a slash and strips the slash, so a listing of
        /// "photos/\nnote.txt\n" gives just photos.
        /// </summary>
        public string[] ListFolders(string path)
        {
            using (var client = Client())
                return client.DownloadString(path).Split('\n')
                    .Where(entry => entry.EndsWith("/")).Select(entry => entry.TrimEnd('/')).ToArray();
        }

        public void Delete(string path)
        {
            using (var client = Client())
                client.UploadString(path, "DELETE", "");
        }

        private WebClient Client()
        {
            var root = _account.ServerUrl.TrimEnd('/') + "/" + _account.AccountName + "/";
            return new WebClient { BaseAddress = root, Headers = { ["X-Auth-Token"] = _account.ApiKey } };
        }
    }
}
