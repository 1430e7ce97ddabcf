/*
 * Fetches the list of recent iOS versions and, for a chosen version and device, the firmware files
 * to offer. It then downloads the ticked files one at a time into an iTunes-style update folder.
 * Version and file lists come from JSON files written to the working directory and deserialized
 * into Releases and AppleItem objects, and _downloadList is set as the main window's list source.
 * A batch runs on a worker thread that starts each WebClient transfer and polls flags set by the
 * completion callback; the static mutex guards those flags. UI updates made from other threads go
 * through the dispatcher.
 */
using System;

using System.Linq;

using System.ComponentModel;
using System.Net;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Threading;
using System.Threading.Tasks;

using System.Windows;
using System.Windows.Controls;
using System.IO;
using Newtonsoft.Json;

using System.Net.NetworkInformation;
using System.Windows.Documents;
using System.Windows.Forms;

namespace iTunesCleanup
{
    public class Downloader
    {
        //
        //  Private Members
        //
        private MainWindow _mainWindow;
        /// <summary>
        /// Client for the file currently downloading. It is replaced for each file and is the one
        /// cancelDownload calls CancelAsync on.
        /// </summary>
        private WebClient _WebClient;
        /// <summary>
        /// AppData directory, the parent of the roaming folder. getUsersDirectory sets it, and it
        /// serves as the default root.
        /// </summary>
        private string _pathUsersAppData;
        /// <summary>
        /// Root that the device subfolder is appended to: either _pathUsersAppData or a folder the
        /// user picked.
        /// </summary>
        private string _rootDownloadDirectory;
        private CircularProgressbar _circularProgress = new CircularProgressbar();
        private List<string> _iosNames = new List<string>();
        private List<AppleItem> _releaseList = new List<AppleItem>();
        /// <summary>
        /// Items for the chosen device, used as the list view's ItemsSource. It is cleared and
        /// refilled in place, so the view follows without rebinding.
        /// </summary>
        private ObservableCollection<AppleItem> _downloadList = new ObservableCollection<AppleItem>();
        private List<int> _downloadIndices = new List<int>();
        /// <summary>
        /// Set by DownloadFileCompleted when the current transfer ends and cleared by the worker
        /// once it has seen it; both happen under _mutex.
        /// </summary>
        private bool _downloadDone = false;
        /// <summary>
        /// True while a batch is running. It stops a second batch from starting and tells
        /// cancelDownload whether to ask the user.
        /// </summary>
        private bool _downloadingSetOfFiles = false;
        private bool _cancelDownload = false;
        private bool _downloadFailed = false;
        /// <summary>
        /// Subfolder appended to the root for iPad files. The Roaming-prefixed form fits the
        /// AppData default root, and _btnDirectory_Click swaps in a shorter form for a user-chosen
        /// root.
        /// </summary>
        private string _iPadFolder = "\\Roaming\\Apple Computer\\iTunes\\iPad Software Updates";
        private string _iPhoneFolder = "\\Roaming\\Apple Computer\\iTunes\\iPhone Software Updates";
        /// <summary>
        /// Position in _downloadList of the file being downloaded, so progress events update the
        /// right row.
        /// </summary>
        private int _currentDownloadIndex = 0;
        /// <summary>
        /// Value the next header click writes to every checkbox.
        /// </summary>
        private bool _enableCheckboxes = false;
        private bool _usingDefaultDirectory = true;
        private long _totalBytesReceived = 0;

        //
        //  Constructor
        //
        public Downloader(MainWindow mainWindow)
        {
            _mainWindow = mainWindow;

            // Order matters: getUsersDirectory sets _pathUsersAppData as a side effect, and its
            // return value is ignored. That must happen before the root directory is taken from
            // it. downloadVersions blocks until the versions request ends.
            initialize();
            downloadVersions();
            getUsersDirectory();

            // Initialize the directory to use the default directory
            _rootDownloadDirectory = _pathUsersAppData;
            _mainWindow._txtbxDirectory.Text = _rootDownloadDirectory;
        }

        //
        //  Private Methods
        //
        //
        //  Initialize
        //
        private void initialize()
        {
            _circularProgress.addToCanvas(ref _mainWindow._downloaderCanvas, 760, 40);
            _circularProgress.initializeLabel();
        }


        //      
        // ApplicationData refers to C:\Users\me\AppData\Roaming, so its parent C:\Users\me\AppData
        // is kept as the default download root.  On Windows Vista and later we also strip off AppData
        // to obtain the C:\Users\me directory.
        //
        private string getUsersDirectory()
        {
            string pathUsersDirectory = System.IO.Directory.GetParent(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData)).FullName;
            _pathUsersAppData = pathUsersDirectory;

            // If Windows Vista or later, then we need to remove AppData : To optain C:/Users/UserName
            if (System.Environment.OSVersion.Version.Major >= 6)
            {
                pathUsersDirectory = System.IO.Directory.GetParent(pathUsersDirectory).ToString();
            }
            return pathUsersDirectory;
        }




        //
        //  Download Apple's latest versions list and put into the combo box
        //
        private void downloadVersions()
        {

            // The request runs synchronously. On failure the version combo box gets no items.
            if (getReleases())
            {
                getVersionsFromjson("versions.json");

                // The combo box is filled through the dispatcher queue, and index 0 selects the
                // first collected version.
                _mainWindow.Dispatcher.BeginInvoke(new Action(() =>
                {
                    // Put the values into the combo box
                    _mainWindow._cmbBoxVersion.ItemsSource = _iosNames;
                    _mainWindow._cmbBoxVersion.SelectedIndex = 0;
                }));
            }
        }

        private bool getReleases()
        {
            bool result = true;

            string URLString = "https://api.ipsw.me/v4/releases";

            using (WebClient client = new WebClient())
            {
                try
                {
                    // Saved as versions.json in the working directory, overwriting any earlier
                    // copy; getVersionsFromjson reads it back by that name.
                    client.DownloadFile(URLString, "versions.json");
                }
                catch (Exception)
                {
                    _mainWindow._lblError.Content = "Error: Failed To Download Versions";
                    result = false;
                }
            }

            return result;
        }


        private void getVersionsFromjson(string jsonFile)
        {
            // Read the file containing the information and convert from json to Releases
            var fileData = File.ReadAllText(jsonFile);
            // The top level is a list of Releases, each holding an array of ReleaseItem.
            List<Releases> jsonVersionsList = JsonConvert.DeserializeObject<List<Releases>>(fileData);

            int count = 0;

            foreach (var item in jsonVersionsList)
            {
                // Collect the iOS releases
                foreach (var release in item.releases)
                {
                    if (release.type == "iOS")
                    {
                        string versionOutput = getVersionFromName(release.name);
                        _iosNames.Add(versionOutput);
                    }
                }

                // We only will look at the top 5 release entries
                count++;
                // Only the first five Releases entries are read, however many iOS items each
                // holds; a shorter list is read in full.
                if (count == 5)
                {
                    break;
                }
            }
        }

        private string getVersionFromName(string name)
        {
            // Takes the second space-separated word, so "iOS 17.2" gives "17.2". A name with no
            // space throws an index error, which is not caught here.
            string[] output = name.Split(' ');
            return output[1];
        }

        private bool getIpswInfo(string version)
        {
            bool result = true;
            // The version picked in the combo box is appended to the service path, and the reply
            // is saved as ipswInfo.json in the working directory.
            string URLString = "https://api.ipsw.me/v4/ipsw/" + version;

            using (WebClient client = new WebClient())
            {
                try
                {
                    client.DownloadFile(URLString, "ipswInfo.json");
                }
                catch (Exception)
                {
                    // Reported through the dispatcher; getUrlsList then empties the release list.
                    _mainWindow.Dispatcher.BeginInvoke(new Action(() =>
                    {
                        _mainWindow._lblError.Content = "Error: Unable to download urls list";
                    }));
                    result = false;
                }
            }

            return result;
        }

        private void jsonConvertIpswInfo()
        {
            var fileData = File.ReadAllText("ipswInfo.json");
            _releaseList.Clear();
            //  This contains the data to download
            List<AppleItem> ipswInfoList = JsonConvert.DeserializeObject<List<AppleItem>>(fileData);
            // Sorting by url puts duplicates side by side, so the loop below can drop them by
            // comparing each item with the last one kept. Example: urls b, a, b sort to a, b, b
            // and leave a, b.
            ipswInfoList = ipswInfoList.OrderBy(o => o.url).ToList();
            // An empty reply leaves _releaseList empty, since it was just cleared.
            if (ipswInfoList.Count == 0)
            {
                return;
            }

            AppleItem previousReleaseObject = ipswInfoList[0];
            _releaseList.Add(previousReleaseObject);

            for (int index = 1; index < ipswInfoList.Count; index++)
            {
                // An item whose url repeats the last kept one is dropped even if its other fields
                // differ; the first of each run is kept.
                if (previousReleaseObject.url != ipswInfoList[index].url)
                {
                    _releaseList.Add(ipswInfoList[index]);
                    previousReleaseObject = ipswInfoList[index];
                }
            }
        }

        private void collectFilesToDownload(string typeToCollect)
        {
            int startIndexOfIndentifier;
            int iReleaseList = 0;

            _downloadIndices.Clear();
            _downloadList.Clear();

            foreach (AppleItem appleItem in _releaseList)
            {
                // Case-sensitive substring test that is not anchored, so "iPad" matches an
                // identifier that contains it anywhere.
                startIndexOfIndentifier = appleItem.identifier.IndexOf(typeToCollect);
                if (startIndexOfIndentifier >= 0)
                {
                    // Records each kept item's position in _releaseList, in step with
                    // _downloadList.
                    _downloadIndices.Add(iReleaseList);
                    _downloadList.Add(appleItem);
                }
                iReleaseList++;
            }
        }







        private void getUrlsList(string currentDevice, string currentVersion)
        {
            if (getIpswInfo(currentVersion))
            {
                jsonConvertIpswInfo();
            }
            else
            {
                // The last fetched file belongs to another version, so nothing is listed.
                _releaseList.Clear();
            }
            collectFilesToDownload(currentDevice);
            _mainWindow._lstVwDownloadFiles.ItemsSource = _downloadList;
        }



        public void _cmbBoxDevice_SelectionChanged()
        {
            // The version box may have no selection yet, for example when the versions list failed
            // to download. Device changes are ignored until it has one, and the device box is
            // taken to have a value.
            if (_mainWindow._cmbBoxVersion.SelectedValue != null)
            {
                string value = _mainWindow._cmbBoxDevice.SelectedValue.ToString();
                string version = _mainWindow._cmbBoxVersion.SelectedValue.ToString();
                getUrlsList(value, version);
            }
        }

        public void _cmbBoxVersion_SelectionChanged()
        {
            // Unlike the device handler, this expects both boxes to have a selection; a null
            // SelectedValue throws here.
            string value = _mainWindow._cmbBoxDevice.SelectedValue.ToString();
            string version = _mainWindow._cmbBoxVersion.SelectedValue.ToString();
            getUrlsList(value, version);
        }

        public void _lstVwDownloadColumnHeader_Click()
        {
            // There is nothing to toggle on an empty list. During a download every checkbox is
            // disabled together, so the first item is enough to tell.
            if (_downloadList.Count == 0)
            {
                return;
            }
            else if (_downloadList[0].chkBxEnable == false)
            {
                return;
            }

            // Every item gets the same value. Example: items start ticked and the flag starts
            // false, so the first click unticks all and the second ticks all.
            for (int index =0; index < _downloadList.Count; index++)
            {
                _downloadList[index].download = _enableCheckboxes;
            }

            if (_enableCheckboxes == true)
            {
                _enableCheckboxes = false;
            }
            else
            {
                _enableCheckboxes = true;
            }
        }






        private void DownloadFile(string URL, string fileName)
        {

            if (_WebClient != null)
            {
                _WebClient.Dispose();
            }
            // Each file gets a fresh client with both handlers attached; the previous client is
            // disposed first.
            _WebClient = new WebClient();
            _WebClient.DownloadProgressChanged += new DownloadProgressChangedEventHandler(DownloadProgressChanged);
            _WebClient.DownloadFileCompleted += new AsyncCompletedEventHandler(DownloadFileCompleted);
            // The variable that will be holding the url address
            Uri uriAddress = new Uri(URL);

            // Start downloading the file
            try
            {
                // Returns at once. The transfer reports through the two handlers, and
                // downloadDeviceFiles waits on the completion handler.
                _WebClient.DownloadFileAsync(uriAddress, fileName);
            }
            catch (Exception)
            {
                // If no file, then this will fire : Not a big deal, just move on
            }
        }

        private void DownloadProgressChanged(object sender, DownloadProgressChangedEventArgs e)
        {
            // Update the progress percentage and the downloaded size of the current file
            int percentDone = e.ProgressPercentage;
            // Copied before queuing, so the queued update targets the row that was current when
            // this event fired, even if the worker has moved on by the time it runs.
            int downloadIndex = _currentDownloadIndex;

            _mainWindow.Dispatcher.BeginInvoke(new Action(() =>
            {
                // percentDone covers the current file only, not the whole batch.
                _circularProgress.circularProgress(percentDone);
                _downloadList[downloadIndex].setDownloadProgress(e.BytesReceived);
            }));
        }
        /// <summary>
        /// Static, so every Downloader shares it. It guards the flags passed between the WebClient
        /// callback, the worker loop, startDownload and cancelDownload. A Mutex must be released on
        /// the thread that took it, and each use here releases it before any await.
        /// </summary>
        private static Mutex _mutex = new Mutex();
        private void DownloadFileCompleted(object sender, AsyncCompletedEventArgs e)
        {
            if (_mutex.WaitOne(250))
            {
                // The cancel and failure flags are set before _downloadDone under the same lock,
                // so once the worker sees the file done it also sees why it ended.
                if (e.Cancelled)
                {
                    _cancelDownload = true;
                }
                else if (e.Error != null)
                {
                    _downloadFailed = true;
                }

                _downloadDone = true;
                _mutex.ReleaseMutex();
            }
        }

        // Invoked through the dispatcher from the download thread to update the UI.
        private void updateCount(int currentCount, int totalCount)
        {
            // currentCount is how many files have finished, and the label shows the one in
            // progress. With 2 of 5 done it reads "3 of 5 Files Downloading"; with 5 of 5 it reads
            // "All 5 Files Downloaded".
            if (currentCount == totalCount)
            {
                _mainWindow._lblCount.Content = "All " + totalCount.ToString() + " Files Downloaded";

            }
            else
            {
                currentCount++;
                _mainWindow._lblCount.Content = currentCount.ToString() + " of " + totalCount.ToString() + " Files Downloading";
            }

        }

        private string createFilenameFromURL(string url)
        {
            // Last '/'-separated segment, so "a/b/c.ipsw" gives "c.ipsw"; a url ending in '/'
            // gives an empty name.
            string[] output = url.Split('/');
            return output[output.Length - 1];
        }


        /// <summary>
        /// Runs on a worker thread from startDownload and reaches UI controls only through the
        /// dispatcher.
        /// </summary>
        private void downloadDeviceFiles(string currentDevice)
        {
            string outputFilename;
            string sourceURL;
            Boolean NotDoneDownloading = true;
            string rootDirectory = _rootDownloadDirectory;

            // Figure out total number of files to download first so that we can show
            //   The user how many files are downloading out of how many we are downloading.
            int numberOfUrlsSelected = 0;
            int downloadCount = 0;
            _totalBytesReceived = 0;

            // Counted up front so the label can show progress as n of total.
            for (int index = 0; index < _downloadList.Count; index++)
            {
                if (_downloadList[index].download == true)
                {
                    numberOfUrlsSelected++;
                }
            }


            // Determine the path to the download Itune File
            string deviceTypeFolder;
            // Any device other than "iPhone" uses the iPad folder.
            if (currentDevice == "iPhone")
            {
                deviceTypeFolder = _iPhoneFolder;
            }
            else
            {
                deviceTypeFolder = _iPadFolder;
            }
            // Example with the default root: C:\Users\name\AppData plus the iPhone folder gives
            // C:\Users\name\AppData\Roaming\Apple Computer\iTunes\iPhone Software Updates.
            rootDirectory += deviceTypeFolder;



            //
            // If we are not using the default directory, then we need to create the appropriate directory if it doesn't already exist
            //    If we are using the default directory, then we can just download the files within this directory.
            //
            if (_usingDefaultDirectory == false)
            {
                if (File.Exists(rootDirectory) == false)
                {
                    // CreateDirectory also makes any missing parent folders and does nothing if
                    // the folder already exists.
                    System.IO.Directory.CreateDirectory(rootDirectory);
                }
            }



            // Append on the correct ending to the directory
            rootDirectory += "\\";

            // Download the necessary files
            for (int index = 0; index < _downloadList.Count; index++)
            {
                if (_downloadList[index].download == false)
                {
                    continue;
                }

                // Set before the transfer starts, so DownloadProgressChanged writes into this row.
                _currentDownloadIndex = index;

                sourceURL = _downloadList[index].url;
                outputFilename = rootDirectory + createFilenameFromURL(sourceURL);


                // Shows the file about to start, for example "1 of 3 Files Downloading" for the
                // first.
                _mainWindow.Dispatcher.BeginInvoke(new Action(() =>
                {
                    updateCount(downloadCount, numberOfUrlsSelected);
                }));

                // Start File Download
                DownloadFile(sourceURL, outputFilename);

                // Wait until the download is complete
                while (NotDoneDownloading)
                {
                    if (_mutex.WaitOne(250))
                    {
                        if (_downloadDone == true)
                        {
                            NotDoneDownloading = false;
                            _downloadDone = false;
                        }
                        _mutex.ReleaseMutex();
                    }
                }

                // If cancelled, break out and shut down the worker thread
                if (_cancelDownload == true)
                {
                    break;
                }


                // Get Ready for the next download
                if (_downloadFailed == true)
                {
                    // Copied to a local so the queued message names this file no matter when it
                    // runs.
                    string failedFilename = _downloadList[index].filename;
                    _mainWindow.Dispatcher.BeginInvoke(new Action(() =>
                    {
                        _mainWindow._lblError.Content = "Error: Failed To Download " + failedFilename;
                    }));
                    _downloadFailed = false;
                }
                else
                {
                    // Only successful files are counted, so a failure leaves the final count below
                    // the number selected.
                    downloadCount++;
                }
                NotDoneDownloading = true;
            }

            // Clearing this under the lock lets a new batch start and makes cancelDownload return
            // at once.
            if (_mutex.WaitOne())
            {
                _downloadingSetOfFiles = false;
                _mutex.ReleaseMutex();
            }

            _mainWindow.Dispatcher.BeginInvoke(new Action(() =>
            {
                updateCount(downloadCount, numberOfUrlsSelected);
            }));
        }

        private async void startDownload()
        {

            if (_mutex.WaitOne())
            {
                // A second click while a batch is running does nothing.
                if (_downloadingSetOfFiles == true)
                {
                    _mutex.ReleaseMutex();
                    return;
                }

                // The end of a previous batch leaves _downloadDone true; without clearing it, the
                // first wait loop would exit before its file finishes.
                _downloadDone = false;
                _downloadingSetOfFiles = true;
                _mutex.ReleaseMutex();
            }
            // Cleared so that a cancel from an earlier batch does not stop this one after its
            // first file.
            _cancelDownload = false;

            // Get the current device for the thread function
            string currentDevice = _mainWindow._cmbBoxDevice.SelectedValue.ToString();

            // Disable the different UI controls
            await _mainWindow.Dispatcher.BeginInvoke(new Action(() =>
            {
                _mainWindow._cmbBoxDevice.IsEnabled = false;
                _mainWindow._cmbBoxVersion.IsEnabled = false;
                _mainWindow._btnDefault.IsEnabled = false;
                _mainWindow._btnDirectory.IsEnabled = false;
                
                // Turn off checkboxes
                for (int i = 0; i < _downloadList.Count; i++)
                {
                    _downloadList[i].chkBxEnable = false;
                }
            }));


            // The long-running loop runs off the UI thread, and the controls stay locked until it
            // ends or is cancelled.
            await Task.Run(new Action(() => downloadDeviceFiles(currentDevice)));


            await _mainWindow.Dispatcher.BeginInvoke(new Action(() =>
            {
                _mainWindow._cmbBoxDevice.IsEnabled = true;
                _mainWindow._cmbBoxVersion.IsEnabled = true;
                _mainWindow._btnDefault.IsEnabled = true;
                _mainWindow._btnDirectory.IsEnabled = true;
                // Turn on checkboxes
                for (int i = 0; i < _downloadList.Count; i++)
                {
                    _downloadList[i].chkBxEnable = true;
                }
            }));




            // Reset the variables
            _downloadDone = true;
            _downloadingSetOfFiles  = false;
            _cancelDownload = false;

        }



        public bool cancelDownload()
        {
            // If no ongoing downloads then lets return without checking anything
            if (_mutex.WaitOne())
            {
                // Returns true when nothing is running, so the caller can go on without asking the
                // user.
                if (_downloadingSetOfFiles == false)
                {
                    _mutex.ReleaseMutex();
                    return true;
                }

                _mutex.ReleaseMutex();
            }



            bool downloadCancelled = false;
            // The lock is not held while the dialog is open, so the batch may finish while the
            // user decides.
            MessageBoxResult result = System.Windows.MessageBox.Show(
              "Do you want to cancel the download?",
              "Confirmation",
              MessageBoxButton.YesNo,
              MessageBoxImage.Question);

            if (result == MessageBoxResult.Yes)
            {
                // CancelAsync makes the current transfer complete as cancelled.
                // DownloadFileCompleted then sets _cancelDownload, and the worker loop stops after
                // this file.
                _WebClient.CancelAsync();
                downloadCancelled = true;
            }


            return downloadCancelled;
        }

        //
        //  Event Handlers
        //
        //
        // Start the download
        //
        public void _btnDownload_Click()
        {
            startDownload();
        }

        // 
        // Cancel the download in process
        //
        public void _btnCancelDownload_Click()
        {
            cancelDownload();
        }


        //
        // Choose the Default Directory
        // 
        public void _btnDefault_Click()
        {
            // The default root is AppData, so the folders need the Roaming\Apple Computer\iTunes
            // prefix. The default folder is not created when downloading.
            _iPadFolder = "\\Roaming\\Apple Computer\\iTunes\\iPad Software Updates";
            _iPhoneFolder = "\\Roaming\\Apple Computer\\iTunes\\iPhone Software Updates";


            _rootDownloadDirectory = _pathUsersAppData;
            _mainWindow._txtbxDirectory.Text = _rootDownloadDirectory;
            _usingDefaultDirectory = true;
        }

        //
        //  Let User Choose the Itunes Directory
        //
        public void _btnDirectory_Click()
        {
            // This creates the Folder Picker Menu
            // The FolderBrowserDialog from forms blocks the rest of the program
            //   until we escape out of this dialog menu.  Which is what we want.
            using (FolderBrowserDialog dialog = new FolderBrowserDialog())

            {
                // The dialog opens at the current root; cancelling it leaves the root and folders
                // unchanged.
                dialog.SelectedPath = _rootDownloadDirectory;

                DialogResult result = dialog.ShowDialog();
                if (result == System.Windows.Forms.DialogResult.OK)
                {
                    _rootDownloadDirectory = dialog.SelectedPath;
                    _mainWindow._txtbxDirectory.Text = _rootDownloadDirectory;

                    // Reset the paths to be itunes format to add on later
                    _iPadFolder = "\\iPad Software Updates";
                    _iPhoneFolder = "\\iPhone Software Updates";
                    _usingDefaultDirectory = false;
                }
            }
        }
    }
}
