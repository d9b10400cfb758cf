/*
 * Shows the account's remote folder tree with check boxes and writes the checked folders back into
 * the account's SelectiveFolders. The tree is fetched on a worker thread when the screen
 * initialises, and IsBusy stays true until then. Load records every node in a flat list so
 * SaveChanges can collect checked folders at any depth.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Caliburn.Micro;

namespace Pithos.Client.WPF.SelectiveSynch
{
    public class SelectiveSynchViewModel : Screen
    {
        private readonly AccountSettings _account;
        private readonly List<DirectoryRecord> _allNodes = new List<DirectoryRecord>();

        public SelectiveSynchViewModel(AccountSettings account)
        {
            _account = account;
            DisplayName = "Selective sync: " + account.AccountName;
        }

        public BindableCollection<DirectoryRecord> RootNodes { get; } = new BindableCollection<DirectoryRecord>();

        public bool IsBusy { get; private set; } = true;

        protected override async void OnInitialize()
        {
            RootNodes.AddRange(await Task.Run(() => Load(new StorageClient(_account), "")));
            IsBusy = false;
            NotifyOfPropertyChange(() => IsBusy);
        }

        /// <summary>
        /// Recurses depth first and makes one server request per folder. A child's Path joins the
        /// parent with a slash: reports under documents becomes documents/reports, and its own
        /// children are listed from documents/reports/.
        /// </summary>
        private List<DirectoryRecord> Load(StorageClient client, string parent)
        {
            var nodes = client.ListFolders(parent).Select(name => new DirectoryRecord
            {
                DisplayName = name,
                Path = parent + name,
                IsChecked = _account.SelectiveFolders.Contains(parent + name),
                Directories = Load(client, parent + name + "/")
            }).ToList();
            _allNodes.AddRange(nodes);
            return nodes;
        }

        public void SaveChanges()
        {
            // Replaces the list rather than merging into it, so folders that were unchecked drop
            // out.
            _account.SelectiveFolders = _allNodes.Where(node => node.IsChecked).Select(node => node.Path).ToList();
            TryClose(true);
        }

        public void RejectChanges()
        {
            TryClose(false);
        }
    }

    public class DirectoryRecord
    {
        public string DisplayName { get; set; }
        public string Path { get; set; }
        public bool IsChecked { get; set; }
        public List<DirectoryRecord> Directories { get; set; }
    }
}
