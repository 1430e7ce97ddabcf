/*
 * Main window of a WPF tool that measures and deletes the contents of seven fixed device-related
 * folders under the user's AppData and Documents folders, and hosts a download panel driven by a
 * Downloader object. The constructor checks the license (showing a dialog when it is not
 * purchased), resolves the base folders, places seven circular progress bars and fills each
 * folder-size label. One category index, 0 to 6, ties together a progress bar, a case in
 * updateDirectoryByteCount and a click handler. A click runs deleteFiles (top-level files of one
 * extension) or removeDirectory (a whole tree) on a worker task, and progress and the refreshed
 * size label are posted back to the UI thread through the Dispatcher. _downloadMode records
 * whether the download panel is in use, and the Close and Cleanup buttons ask Downloader to cancel
 * before leaving it.
 */
using System;
using System.IO;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Media.Effects;
using System.Windows.Input;
using System.Windows.Media;
using System.Threading.Tasks;
using System.Timers;
using System.Windows.Controls;
using System.Diagnostics;
using System.Security.Principal;
using System.Windows.Media.Animation;
using Newtonsoft.Json;

using System.Security.Cryptography;
using Newtonsoft.Json.Linq;
using System.Linq;
using System.Runtime.CompilerServices;

namespace iTunesCleanup
{
    /// <summary>
    /// Interaction logic for MainWindow.xaml
    /// </summary>
    public partial class MainWindow : Window
    {
        /// <summary>
        /// Assigned near the end of the constructor, after InitializeComponent, so it is null until
        /// then; this window forwards the download panel's button and list events to it.
        /// </summary>
        private Downloader _downloader = null;

        /// <summary>
        /// The AppData folder, which is the parent of Roaming, set by getUsersDirectory; every
        /// category path except index 5 appends a tail beginning with "\Roaming" to it.
        /// </summary>
        string _pathUsersAppData;
        /// <summary>
        /// Documents folder, used only by category 5; getUsersDirectory sets it only when the OS
        /// major version is 6 or above.
        /// </summary>
        string _pathUsersDocument;

        // delete and copy files stuff goes here:

        string copyPath = @"E:\Projects\Fiverr\garvirix\experiment\iTunesBackup";
        string delPath = @"E:\Projects\Fiverr\garvirix\experiment\iTunes";

        /// <summary>
        /// True while the download panel is in use; set by the Download button and cleared by the
        /// Cleanup button only after Downloader agrees to cancel.
        /// </summary>
        bool _downloadMode = false;

        /// <summary>
        /// Holds seven bars added in category order 0 to 6, so a list index is also the
        /// actionCategory given to updateDirectoryByteCount and the progressBarIndex given to the
        /// delete methods.
        /// </summary>
        List<CircularProgressbar> _circularProgressbars = new List<CircularProgressbar>();

        public bool _exitApplicaton = true;

        /// <summary>
        /// Starts as InvalidLicense and is overwritten in the constructor; daysLeft reads the final
        /// value to choose the label text.
        /// </summary>
        public LicenseState _licenseState = LicenseState.InvalidLicense;

        /// <summary>
        /// Read by daysLeft: for a purchased license, a value above 1000 is shown as a permanent
        /// license rather than as a day count.
        /// </summary>
        public int _daysRemainingInLicense = 0;

        /// <summary>
        /// Matches the signature of CircularProgressbar.circularProgress, so a worker thread can
        /// pass a percent update to Dispatcher.BeginInvoke, which takes a Delegate plus its
        /// arguments.
        /// </summary>
        private delegate void CircularProgressDisplay(double percent);
        /// <summary>
        /// Matches updateDirectoryByteCount, so that the label refresh after a deletion can be
        /// posted to the UI thread in the same way.
        /// </summary>
        private delegate void LabelBytesDisplay(int actionCategory);


        /// <summary>
        /// The controls must exist before anything else runs, because the license dialog result and
        /// initializeApplication both lead to writes on labels and on _mainCanvas.
        /// </summary>
        public MainWindow()
        {
            InitializeComponent();

            Licensing licensing = new Licensing(this);
            // Every state other than Purchased, TrialPeriod included, opens the AcquireLicense
            // dialog.
            _licenseState = licensing.currentLicenseState();

            if (_licenseState != LicenseState.Purchased)
            {
                AcquireLicense windowAcquireLicense = new AcquireLicense(_licenseState);
                // ShowDialog blocks until the dialog closes, so the state is read again afterwards
                // to pick up anything the dialog changed.
                windowAcquireLicense.ShowDialog();

                _licenseState = licensing.currentLicenseState();

                // Only these three states lead to Close; a trial that is still running lets the
                // window carry on.
                if (_licenseState == LicenseState.InvalidLicense || _licenseState == LicenseState.TrialOver || _licenseState == LicenseState.ExpiredLicense)
                {
                    Close();
                }
            }


            // Runs after the license check so that daysLeft sees the final _licenseState.
            initializeApplication();


            // trying to raise the download dialog above the main window
            Panel.SetZIndex(this._borderDownloader, 9999);

            // Created after the panel's controls exist; until this assignment the combo-box
            // handlers find _downloader null and do nothing.
            _downloader = new Downloader(this);

            // The download panel stays hidden until the Download button or the test button shows
            // it.
            _borderDownloader.Visibility = Visibility.Hidden;
        }


        void initializeApplication()
        {
            // Bars are created first because later size and progress updates index into
            // _circularProgressbars.
            initializeCircularProgressbars();
            // The base folders must be set before the byte counts below, since every category path
            // is built from them; the returned profile path is not used here.
            getUsersDirectory();

            // Directory Byte Counts
            updateDirectoryByteCount(0);

            // Fills all seven size labels, one per category index; access errors raised while
            // counting are not caught along this path and reach the constructor.
            for(int i = 0; i < 7; i++)
            {
                updateDirectoryByteCount(i);
            }

            daysLeft();
        }


        /// <summary>
        /// Writes the license line for a trial or a purchased license; for any other state the
        /// label keeps the content it already has.
        /// </summary>
        void daysLeft()
        {
            if (_licenseState == LicenseState.TrialPeriod)
            {
                _lblUseDaysLeft.Content = "There are " + _daysRemainingInLicense.ToString() + " days remaining in trial license.";
            }
            else if (_licenseState == LicenseState.Purchased)
            {
                if (_daysRemainingInLicense > 1000)
                {
                    _lblUseDaysLeft.Content = "This has a permanent license.";
                }
                else
                {
                    _lblUseDaysLeft.Content = "There are " + _daysRemainingInLicense.ToString() + " days remaining in license.";
                }
            }
        }


        /// <summary>
        /// Derives both base folders from system folders. Example: if ApplicationData is
        /// C:\Users\&lt;user&gt;\AppData\Roaming, _pathUsersAppData becomes
        /// C:\Users\&lt;user&gt;\AppData and, on version 6 or above, the returned path is
        /// C:\Users\&lt;user&gt;. Below version 6 the return value stays at the AppData level and
        /// _pathUsersDocument is left unset.
        /// </summary>
        string getUsersDirectory()
        {
            // Taking the parent of Roaming is why every category tail in this class starts with
            // "\Roaming".
            string path = Directory.GetParent(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData)).FullName;

            // _pathUsersAppData only used to delete files in:
            // + "\\AppData\\Roaming\\Apple Computer\\iTunes\\iPhone Software Updates"
            // + "\\AppData\\Roaming\\Apple Computer\\iTunes\\iPhone Updater Logs"
            // + "\\AppData\\Roaming\\Apple Computer\\MobileSync\\Backup\\"
            // + "\\AppData\\Roaming\\Apple Computer\\iTunes\\iPad Software Updates"
            // + "\\AppData\\Roaming\\Apple Computer\\iTunes\\iPad Updater Logs"

            // _pathUsersDocument only used to delete files in:
            // + "\\Samsung\\SmartSwitch\\Backup\\"

            _pathUsersAppData = path;

            // Major version 6 and above puts AppData directly under the profile folder. Documents
            // is asked of the system, as it may be redirected away from the profile.
            if (Environment.OSVersion.Version.Major >= 6)
            {
                path = Directory.GetParent(path).ToString();
                _pathUsersDocument = Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments);
            }

            return path;
        }


        /// <summary>
        /// Places the seven bars on _mainCanvas in rows at y 235, 415 and 595 and columns at x 140,
        /// 440 and 740; the third row holds only index 6. The order of the Add calls fixes each
        /// bar's index, so it must stay aligned with the category numbers used in
        /// updateDirectoryByteCount and the click handlers.
        /// </summary>
        void initializeCircularProgressbars()
        {
            CircularProgressbar circularProgressbar;

            // Delete 0
            circularProgressbar = new CircularProgressbar();
            circularProgressbar.addToCanvas(ref _mainCanvas, 140, 235);
            circularProgressbar.initializeLabel();
            _circularProgressbars.Add(circularProgressbar);

            // Delete 1
            circularProgressbar = new CircularProgressbar();
            circularProgressbar.addToCanvas(ref _mainCanvas, 440, 235);
            circularProgressbar.initializeLabel();
            _circularProgressbars.Add(circularProgressbar);

            // Delete 2
            circularProgressbar = new CircularProgressbar();
            circularProgressbar.addToCanvas(ref _mainCanvas, 740, 235);
            circularProgressbar.initializeLabel();
            _circularProgressbars.Add(circularProgressbar);

            // Delete 3
            circularProgressbar = new CircularProgressbar();
            circularProgressbar.addToCanvas(ref _mainCanvas, 140, 415);
            circularProgressbar.initializeLabel();
            _circularProgressbars.Add(circularProgressbar);

            // Delete 4
            circularProgressbar = new CircularProgressbar();
            circularProgressbar.addToCanvas(ref _mainCanvas, 440, 415);
            circularProgressbar.initializeLabel();
            _circularProgressbars.Add(circularProgressbar);

            // Delete 5
            circularProgressbar = new CircularProgressbar();
            circularProgressbar.addToCanvas(ref _mainCanvas, 740, 415);
            circularProgressbar.initializeLabel();
            _circularProgressbars.Add(circularProgressbar);

            // Delete 6
            circularProgressbar = new CircularProgressbar();
            circularProgressbar.addToCanvas(ref _mainCanvas, 140, 595);
            circularProgressbar.initializeLabel();
            _circularProgressbars.Add(circularProgressbar);
        }


        // Directory Byte Counts


        public string byteToUnitizedStringValue(Int64 byteCount)
        {
            // Uses binary units (1 KB = 1024 bytes) and picks the largest unit that the count
            // reaches, with two decimals in the current culture. Example: 1,572,864 bytes reaches
            // 1,048,576, so it is divided to 1.5 and returned as "1.50MB". The product
            // 1024*1024*1024 fits in an int before being widened to Int64.
            Int64 gigabyte = 1024 * 1024 * 1024;
            Int64 megabyte = 1024 * 1024;
            Int64 kilobyte = 1024;

            double unitized;
            string unit = "";

            if (byteCount >= gigabyte)
            {
                unitized = (double)byteCount / gigabyte;
                unit = "GB";
            }
            else if (byteCount >= megabyte)
            {
                unitized = (double)byteCount / megabyte;
                unit = "MB";
            }
            else if (byteCount >= kilobyte)
            {
                unitized = (double)byteCount / kilobyte;
                unit = "KB";
            }
            else
            {
                // Counts below 1024, zero and negatives included, stay in bytes; 512 gives
                // "512.00B".
                unitized = byteCount;
                unit = "B";
            }

            // The number and the unit are joined without a space.
            unit = string.Format("{0:0.00}", unitized) + unit;

            return unit;
        }

        /// <summary>
        /// Recomputes one category's folder total and writes it to that category's label, so it
        /// must run on the UI thread; the delete methods post it through the Dispatcher for that
        /// reason. byteCount starts at 0, so a missing folder shows "0.00B", and an index outside 0
        /// to 6 falls to default and changes no label.
        /// </summary>
        void updateDirectoryByteCount(int actionCategory)
        {
            Int64 byteCount = 0;

            string endOfPath = "";
            string path = "";

            switch (actionCategory)
            {
                case 0: // Delete iPhone Updates ipsw Files 
                    endOfPath = "\\Roaming\\Apple Computer\\iTunes\\iPhone Software Updates";
                    path = _pathUsersAppData + endOfPath;
                    directoryByteCount( path, ref byteCount);
                    _lblDeliPhoneUpdates.Content = "Folder size: " + byteToUnitizedStringValue(byteCount);
                    break;
                case 1: // Delete iPhone Updater Logs log Files
                    endOfPath = "\\Roaming\\Apple Computer\\iTunes\\iPhone Updater Logs";
                    path = _pathUsersAppData + endOfPath;
                    directoryByteCount(path, ref byteCount);
                    _lblDeliPhoneLogs.Content = "Folder size: " + byteToUnitizedStringValue(byteCount);
                    break;
                case 2: // Delete iOS Device Backup Files
                    endOfPath = "\\Roaming\\Apple Computer\\MobileSync\\Backup\\";
                    path = _pathUsersAppData + endOfPath;
                    directoryByteCount(path, ref byteCount);
                    _lblRmvMobileSync.Content = "Folder size: " + byteToUnitizedStringValue(byteCount);
                    break;
                case 3: // Delete iPad Updates ipsw Files 
                    endOfPath = "\\Roaming\\Apple Computer\\iTunes\\iPad Software Updates";
                    path = _pathUsersAppData + endOfPath;
                    directoryByteCount(path, ref byteCount);
                    _lblDeliPadUpdates.Content = "Folder size: " + byteToUnitizedStringValue(byteCount);
                    break;
                case 4: // Delete iPad Updater Logs log Files
                    endOfPath = "\\Roaming\\Apple Computer\\iTunes\\iPad Updater Logs";
                    path = _pathUsersAppData + endOfPath;
                    directoryByteCount(path, ref byteCount);
                    _lblDeliPadLogs.Content = "Folder size: " + byteToUnitizedStringValue(byteCount);
                    break;
                case 5: // Delete Samsung SmartSwitch Folders
                    endOfPath = "\\Samsung\\SmartSwitch\\Backup\\";
                    // Category 5 is the only one based on the Documents folder instead of AppData.
                    path = _pathUsersDocument + endOfPath;
                    directoryByteCount(path, ref byteCount);
                    _lblRmvSmartSwitch.Content = "Folder size: " + byteToUnitizedStringValue(byteCount);
                    break;
                case 6: // Delete Device Logs log Files
                    endOfPath = "\\Roaming\\Apple Computer\\Logs\\CrashReporter\\MobileDevice\\";
                    path = _pathUsersAppData + endOfPath;
                    directoryByteCount(path, ref byteCount);
                    _lblRmvMobileDevice.Content = "Folder size: " + byteToUnitizedStringValue(byteCount);
                    break;
                default:
                    break;
            }
        }


        // Deleting Files and Directories


        public void removeDirectory(string targetDirectory, int progressBarIndex)
        {
            // Deletes a whole tree, targetDirectory included, and is meant to run on a worker
            // task. Files go first and directories follow deepest first, because Directory.Delete
            // without the recursive flag removes only empty directories.
            List<string> filesFromFolders = new List<string>();
            List<string> directoriesInFolders = new List<string>();
            // The root is added first so that, after the Reverse below, it is the last directory
            // deleted.
            directoriesInFolders.Add(targetDirectory);

            // collectFiles lists each subdirectory ahead of its own children and adds nothing when
            // targetDirectory is missing.
            collectFiles(ref filesFromFolders, ref directoriesInFolders, targetDirectory);

            // Reversing turns parent-first order into children-first order. Example: root, A, A\B
            // becomes A\B, A, root.
            directoriesInFolders.Reverse();

            // Progress counts files and directories together. Example: 3 files in the root plus
            // one subdirectory gives 3 + 2 = 5 steps, so the first deleted file reports 20
            // percent.
            int count = filesFromFolders.Count + directoriesInFolders.Count;
            int index = 0;

            double percent;

            foreach (string file in filesFromFolders)
            {
                try
                {
                    // index advances before the delete, so a file that fails still moves the bar
                    // and the last step can reach 100.
                    index++;
                    File.Delete(file);
                    percent = 100.0 * index / count;
                    // The bar belongs to the UI thread, so the update is posted rather than
                    // applied here; BeginInvoke returns without waiting for it.
                    Application.Current.Dispatcher.BeginInvoke(new CircularProgressDisplay(_circularProgressbars[progressBarIndex].circularProgress), percent);
                }
                catch (Exception exception) when (exception is IOException || exception is UnauthorizedAccessException)
                {
                    // can't delete
                }
            }

            
            foreach (string directory in directoriesInFolders)
            {
                try
                {
                    index++;
                    // A directory still holding a file that could not be deleted throws
                    // IOException and is skipped, and so are its parents. If targetDirectory never
                    // existed, this throws DirectoryNotFoundException, a subclass of IOException,
                    // which is caught the same way.
                    Directory.Delete(directory);
                    percent = 100.0 * index / count;
                    Application.Current.Dispatcher.BeginInvoke(new CircularProgressDisplay(_circularProgressbars[progressBarIndex].circularProgress), percent);
                }
                catch (Exception exception) when (exception is IOException || exception is UnauthorizedAccessException)
                {
                    // can't delete
                }

            }

            // Posted last so the size label shows whatever remains after the deletion.
            Application.Current.Dispatcher.BeginInvoke(new LabelBytesDisplay(updateDirectoryByteCount), progressBarIndex);
        }



        /// <summary>
        /// Depth-first walk that appends every file path and every subdirectory path below
        /// targetDirectory to the two shared lists, filling them in place across the recursion.
        /// Errors from GetFiles or GetDirectories, such as access denied, are not caught here and
        /// reach removeDirectory's caller.
        /// </summary>
        void collectFiles(ref List<string> filesFromFolders, ref List<string> directoriesInFolders, string targetDirectory)
        {
            // A missing folder adds nothing; the caller's root entry stays in its directory list.
            if (!Directory.Exists(targetDirectory))
            {
                return;
            }

            // Process the list of files found in the directory.
            string[] fileEntries = Directory.GetFiles(targetDirectory);

            foreach (string filePath in fileEntries)
            {
                filesFromFolders.Add(filePath);
            }


            string[] subdirectoryEntries = Directory.GetDirectories(targetDirectory);

            foreach (string subdirectory in subdirectoryEntries)
            {
                // Adding the subdirectory before recursing keeps every parent ahead of its
                // descendants, which the later Reverse depends on.
                directoriesInFolders.Add(subdirectory);
                collectFiles(ref filesFromFolders, ref directoriesInFolders, subdirectory);
            }
        }


        /// <summary>
        /// Adds the size of every file under path, at any depth, to byteCount; the running total is
        /// carried through the recursion by ref. A missing path adds nothing and raises no error.
        /// </summary>
        void directoryByteCount(string path, ref Int64 byteCount)
        {
            if (!Directory.Exists(path))
            {
                return;
            }

            DirectoryInfo directoryInfo = new DirectoryInfo(path);
            // GetFiles lists only this directory's own files; deeper files are reached by the
            // recursion below.
            FileInfo[] filesInfo = directoryInfo.GetFiles();

            foreach (FileInfo fileInfo in filesInfo)
                byteCount += fileInfo.Length;

            string[] subdirectoryEntries = Directory.GetDirectories(path);

            foreach (string subdirectory in subdirectoryEntries)
            {
                directoryByteCount(subdirectory, ref byteCount);
            }


        }


        public static void processDirectory(string targetDirectory)
        {
            // Process the list of files found in the directory.
            string[] fileEntries = Directory.GetFiles(targetDirectory);
            string[] subdirectoryEntries = Directory.GetDirectories(targetDirectory);

            // Recurse into subdirectories of this directory.
            foreach (string subdirectory in subdirectoryEntries)
                processDirectory(subdirectory);
        }

        void deleteFiles()
        {
        }


        // Remove a files and Directories


        void removeDirectory()
        {
        }


        /// <summary>
        /// Case-insensitive suffix test. Example: "restore.IPSW" against ".ipsw" takes the last 5
        /// characters ".IPSW", lowers both sides and returns true. A name no longer than the
        /// extension, such as ".log" on its own, returns false, so at least one character must come
        /// before the extension.
        /// </summary>
        bool matchExtension(string fileName, string extension)
        {
            int extensionLength = extension.Length;

            if (extensionLength >= fileName.Length)
                return false;

            string fileExtension = fileName.Substring(fileName.Length - extensionLength);

            if (fileExtension.ToLower() == extension.ToLower())
            {
                return true;
            }

            return false;

        }


        /// <summary>
        /// Returns only the files directly in sourcePath whose names end with filterExtension;
        /// subfolders are not searched. A missing folder yields an empty list and a console message
        /// rather than an exception.
        /// </summary>
        List<FileInfo> listFiles(string sourcePath, string filterExtension)
        {

            List<FileInfo> files = new List<FileInfo>();

            if (Directory.Exists(sourcePath))
            {
                DirectoryInfo directoryInfo = new DirectoryInfo(sourcePath);
                FileInfo[] filesInfo = directoryInfo.GetFiles();

                foreach (FileInfo fileInfo in filesInfo)
                {
                    if (matchExtension(fileInfo.Name, filterExtension))
                    {
                        files.Add(fileInfo);
                    }
                }
            }
            else
            {
                Console.WriteLine("Source path does not exist!");
            }

            return files;

        }


        void getTotalBytesInDirectory(string path, string extension)
        {
            DirectoryInfo directoryInfo = new DirectoryInfo(copyPath);

            // Get the files in the directory and print out some information about them.
            FileInfo[] filesInfo = directoryInfo.GetFiles();

            Console.WriteLine("The directory {0} contains the following files:", directoryInfo.Name);
            foreach (FileInfo fileInfo in filesInfo) Console.WriteLine("The size of {0} is {1} bytes.", fileInfo.Name, fileInfo.Length);
        }


        void copyFilesOver()
        {
            // main window source
            List<FileInfo> files = listFiles(copyPath, ".jpg");

            string sourcePath;
            string destinationPath;

            foreach (FileInfo fileInfo in files)
            {
                destinationPath = delPath + "\\" + fileInfo.Name;
                sourcePath = copyPath + "\\" + fileInfo.Name;

                File.Copy(sourcePath, destinationPath, true);
            }
        }

        long totalBytesInDirectory(string path, string extension)
        {
            long totalBytes = 0;

            List<FileInfo> files = listFiles(path, extension);

            foreach (FileInfo fileInfo in files)
            {
                totalBytes += fileInfo.Length;
            }

            return totalBytes;
        }


        /// <summary>
        /// Deletes one category's matching top-level files on a worker thread, reports progress to
        /// the bar at progressBarIndex and refreshes that category's label at the end. Unlike
        /// removeDirectory, it leaves subfolders, their contents and non-matching files in place.
        /// </summary>
        void deleteFiles(string path, string extension, int progressBarIndex)
        {
            List<FileInfo> files = listFiles(path, extension);

            // With no matching files the loop never runs, so the division below is never reached
            // with count zero and only the label refresh is posted.
            int count = files.Count;
            int index = 0;

            double percent;

            foreach (FileInfo fileInfo in files)
            {
                try
                {
                    index++;
                    // Built from the folder and the file name, which names the same file that
                    // listFiles found in this folder.
                    string filePath = path + "\\" + fileInfo.Name;
                    File.Delete(filePath);
                    // Example: 4 matching files report 25, 50, 75 and 100 percent, counting files
                    // whose delete failed.
                    percent = 100.0 * index / count;
                    Application.Current.Dispatcher.BeginInvoke(new CircularProgressDisplay(_circularProgressbars[progressBarIndex].circularProgress), percent);
                }
                catch (Exception exception) when (exception is IOException || exception is UnauthorizedAccessException)
                {
                    // can't delete
                }

            }

            Application.Current.Dispatcher.BeginInvoke(new LabelBytesDisplay(updateDirectoryByteCount), progressBarIndex);
        }


        string getFileNameFromPath(string path)
        {
            string fileName = "";
            int index = path.Length - 1;
            while (index != 0 && path[index] != '\\')
            {
                index--;
            }

            fileName = path.Substring(index + 1);

            return fileName;
        }


        // iOS drop down hover


        private void _rectDeliPhoneUpdates_MouseEnter(object sender, System.Windows.Input.MouseEventArgs e)
        {
            // Hover shows the grey at alpha 100; leave drops alpha to 0 so the rectangle turns
            // see-through; press tints it toward red (44, 28, 28) and release restores the hover
            // shade. Every clickable rectangle in this window follows this scheme, except that
            // Download and Cleanup press with (44, 44, 28).
            _rectDeliPhoneUpdates.Fill = new SolidColorBrush(Color.FromArgb(100, 44, 44, 44));
        }

        private void _rectDeliPhoneUpdates_MouseLeave(object sender, System.Windows.Input.MouseEventArgs e)
        {
            _rectDeliPhoneUpdates.Fill = new SolidColorBrush(Color.FromArgb(0, 44, 44, 44));
        }

        private void _rectDeliPhoneUpdates_MouseLeftButtonDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            _rectDeliPhoneUpdates.Fill = new SolidColorBrush(Color.FromArgb(100, 44, 28, 28));
        }

        /// <summary>
        /// Category 0: the deletion runs on a thread-pool task so the window keeps responding, and
        /// the await resumes this handler on the UI thread when it ends.
        /// </summary>
        private async void _rectDeliPhoneUpdates_MouseLeftButtonUp(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            _rectDeliPhoneUpdates.Fill = new SolidColorBrush(Color.FromArgb(100, 44, 44, 44));

            // delete iPhone device updater files .ipsw
            // "\\AppData\\Roaming\\Apple Computer\\iTunes\\iPhone Software Updates"
            string endOfPath = "\\Roaming\\Apple Computer\\iTunes\\iPhone Software Updates";
            string path = _pathUsersAppData + endOfPath;
            // Only .ipsw files at the top of the folder are removed, reported on bar 0.
            await Task.Run(() => deleteFiles(path, ".ipsw", 0));

        }

        // iOS drop down hover
        private void _rectDeliPhoneLogs_MouseEnter(object sender, System.Windows.Input.MouseEventArgs e)
        {
            _rectDeliPhoneLogs.Fill = new SolidColorBrush(Color.FromArgb(100, 44, 44, 44));
        }

        private void _rectDeliPhoneLogs_MouseLeave(object sender, System.Windows.Input.MouseEventArgs e)
        {
            _rectDeliPhoneLogs.Fill = new SolidColorBrush(Color.FromArgb(0, 44, 44, 44));
        }

        private void _rectDeliPhoneLogs_MouseLeftButtonDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            _rectDeliPhoneLogs.Fill = new SolidColorBrush(Color.FromArgb(100, 44, 28, 28));
        }

        private async void _rectDeliPhoneLogs_MouseLeftButtonUp(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            _rectDeliPhoneLogs.Fill = new SolidColorBrush(Color.FromArgb(100, 44, 44, 44));

            // delete iPhone device update log files
            // "\\AppData\\Roaming\\Apple Computer\\iTunes\\iPhone Updater Logs"
            string endOfPath = "\\Roaming\\Apple Computer\\iTunes\\iPhone Updater Logs";
            string path = _pathUsersAppData + endOfPath;
            // Category 1 removes top-level .log files and reports on bar 1.
            await Task.Run(() => deleteFiles(path, ".log", 1));
        }


        // iOS drop down hover


        private void _rectRmvMobileSync_MouseEnter(object sender, System.Windows.Input.MouseEventArgs e)
        {
            _rectRmvMobileSync.Fill = new SolidColorBrush(Color.FromArgb(100, 44, 44, 44));
        }

        private void _rectRmvMobileSync_MouseLeave(object sender, System.Windows.Input.MouseEventArgs e)
        {
            _rectRmvMobileSync.Fill = new SolidColorBrush(Color.FromArgb(0, 44, 44, 44));
        }

        private void _rectRmvMobileSync_MouseLeftButtonDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            _rectRmvMobileSync.Fill = new SolidColorBrush(Color.FromArgb(100, 44, 28, 28));
        }

        private async void _rectRmvMobileSync_MouseLeftButtonUp(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            _rectRmvMobileSync.Fill = new SolidColorBrush(Color.FromArgb(100, 44, 44, 44));

            // "\\AppData\\Roaming\\Apple Computer\\MobileSync\\Backup\\"
            string endOfPath = "\\Roaming\\Apple Computer\\MobileSync\\Backup\\";
            string path = _pathUsersAppData + endOfPath;
            // Category 2 removes the whole folder tree, the folder itself included, and reports on
            // bar 2.
            await Task.Run(() => removeDirectory(path, 2));
        }


        // iPad drop down hover


        private void _rectDeliPadUpdates_MouseEnter(object sender, System.Windows.Input.MouseEventArgs e)
        {
            _rectDeliPadUpdates.Fill = new SolidColorBrush(Color.FromArgb(100, 44, 44, 44));
        }

        private void _rectDeliPadUpdates_MouseLeave(object sender, System.Windows.Input.MouseEventArgs e)
        {
            _rectDeliPadUpdates.Fill = new SolidColorBrush(Color.FromArgb(0, 44, 44, 44));
        }

        private void _rectDeliPadUpdates_MouseLeftButtonDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            _rectDeliPadUpdates.Fill = new SolidColorBrush(Color.FromArgb(100, 44, 28, 28));
        }

        private async void _rectDeliPadUpdates_MouseLeftButtonUp(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            _rectDeliPadUpdates.Fill = new SolidColorBrush(Color.FromArgb(100, 44, 44, 44));

            // delete iPad device updater files .ipsw
            // "\\AppData\\Roaming\\Apple Computer\\iTunes\\iPad Software Updates"
            string endOfPath = "\\Roaming\\Apple Computer\\iTunes\\iPad Software Updates";
            string path = _pathUsersAppData + endOfPath;
            // Category 3 removes top-level .ipsw files and reports on bar 3.
            await Task.Run(() => deleteFiles(path, ".ipsw", 3));
        }

        // iPad drop down hover
        private void _rectDeliPadLogs_MouseEnter(object sender, System.Windows.Input.MouseEventArgs e)
        {
            _rectDeliPadLogs.Fill = new SolidColorBrush(Color.FromArgb(100, 44, 44, 44));
        }

        private void _rectDeliPadLogs_MouseLeave(object sender, System.Windows.Input.MouseEventArgs e)
        {
            _rectDeliPadLogs.Fill = new SolidColorBrush(Color.FromArgb(0, 44, 44, 44));
        }

        private void _rectDeliPadLogs_MouseLeftButtonDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            _rectDeliPadLogs.Fill = new SolidColorBrush(Color.FromArgb(100, 44, 28, 28));
        }

        private async void _rectDeliPadLogs_MouseLeftButtonUp(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            _rectDeliPadLogs.Fill = new SolidColorBrush(Color.FromArgb(100, 44, 44, 44));

            // delete iPad device update log files
            // "\\AppData\\Roaming\\Apple Computer\\iTunes\\iPad Updater Logs"
            string endOfPath = "\\Roaming\\Apple Computer\\iTunes\\iPad Updater Logs";
            string path = _pathUsersAppData + endOfPath;
            // Category 4 removes top-level .log files and reports on bar 4.
            await Task.Run(() => deleteFiles(path, ".log", 4));
        }


        // Samsung Misc drop down hover


        private void _rectRmvSmartSwitch_MouseEnter(object sender, System.Windows.Input.MouseEventArgs e)
        {
            _rectRmvSmartSwitch.Fill = new SolidColorBrush(Color.FromArgb(100, 44, 44, 44));
        }

        private void _rectRmvSmartSwitch_MouseLeave(object sender, System.Windows.Input.MouseEventArgs e)
        {
            _rectRmvSmartSwitch.Fill = new SolidColorBrush(Color.FromArgb(0, 44, 44, 44));
        }

        private void _rectRmvSmartSwitch_MouseLeftButtonDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            _rectRmvSmartSwitch.Fill = new SolidColorBrush(Color.FromArgb(100, 44, 28, 28));
        }

        private async void _rectRmvSmartSwitch_MouseLeftButtonUp(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            _rectRmvSmartSwitch.Fill = new SolidColorBrush(Color.FromArgb(100, 44, 44, 44));

            // "\\Samsung\\SmartSwitch\\Backup\\"
            string endOfPath = "\\Samsung\\SmartSwitch\\Backup\\";
            string path = _pathUsersDocument + endOfPath;
            // Category 5 starts from the Documents folder rather than AppData and removes its
            // whole tree, reporting on bar 5.
            await Task.Run(() => removeDirectory(path, 5));
        }


        // Generic device drop down hover


        private void _rectRmvMobileDevice_MouseEnter(object sender, System.Windows.Input.MouseEventArgs e)
        {
            _rectRmvMobileDevice.Fill = new SolidColorBrush(Color.FromArgb(100, 44, 44, 44));
        }

        private void _rectRmvMobileDevice_MouseLeave(object sender, System.Windows.Input.MouseEventArgs e)
        {
            _rectRmvMobileDevice.Fill = new SolidColorBrush(Color.FromArgb(0, 44, 44, 44));
        }

        private void _rectRmvMobileDevice_MouseLeftButtonDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            _rectRmvMobileDevice.Fill = new SolidColorBrush(Color.FromArgb(100, 44, 28, 28));
        }

        private async void _rectRmvMobileDevice_MouseLeftButtonUp(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            _rectRmvMobileDevice.Fill = new SolidColorBrush(Color.FromArgb(100, 44, 44, 44));

            // "\\AppData\\Roaming\\Apple Computer\\Logs\\CrashReporter\\MobileDevice\\"
            string endOfPath = "\\Roaming\\Apple Computer\\Logs\\CrashReporter\\MobileDevice\\";
            string path = _pathUsersAppData + endOfPath;
            // Category 6 removes the whole folder tree and reports on bar 6.
            await Task.Run(() => removeDirectory(path, 6));
        }


        // window move bar down
        private void _rectWindowMoveBar_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            base.OnMouseLeftButtonDown(e);
            // DragMove works only while the left button is held down, which is why it is called
            // from the button-down handler of the move bar.
            this.DragMove();
        }

        // close button events

        private void _rectClose_MouseEnter(object sender, System.Windows.Input.MouseEventArgs e)
        {
            _rectClose.Fill = new SolidColorBrush(Color.FromArgb(100, 44, 44, 44));
        }

        private void _rectClose_MouseLeave(object sender, System.Windows.Input.MouseEventArgs e)
        {
            _rectClose.Fill = new SolidColorBrush(Color.FromArgb(0, 44, 44, 44));
        }

        private void _rectClose_MouseLeftButtonDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            _rectClose.Fill = new SolidColorBrush(Color.FromArgb(100, 44, 28, 28));
        }

        private void _rectClose_MouseLeftButtonUp(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            _rectClose.Fill = new SolidColorBrush(Color.FromArgb(100, 44, 44, 44));

            // While the download panel is active, the window closes only if Downloader confirms
            // the cancel; when cancelDownload returns false the window stays open and download
            // mode is kept.
            if (_downloadMode)
            {
                if(_downloader.cancelDownload())
                {
                    Close();
                }
            }
            else
            {
                Close();
            }
        }

        // minimize button events

        private void _rectMinimize_MouseEnter(object sender, System.Windows.Input.MouseEventArgs e)
        {
            _rectMinimize.Fill = new SolidColorBrush(Color.FromArgb(100, 44, 44, 44));
        }

        private void _rectMinimize_MouseLeave(object sender, System.Windows.Input.MouseEventArgs e)
        {
            _rectMinimize.Fill = new SolidColorBrush(Color.FromArgb(0, 44, 44, 44));
        }

        private void _rectMinimize_MouseLeftButtonDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            _rectMinimize.Fill = new SolidColorBrush(Color.FromArgb(100, 44, 28, 28));
        }

        private void _rectMinimize_MouseLeftButtonUp(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            _rectMinimize.Fill = new SolidColorBrush(Color.FromArgb(100, 44, 44, 44));

            WindowState = WindowState.Minimized;
        }



        /// <summary>
        /// Toggles the download panel without touching _downloadMode, so Close and Cleanup still
        /// act as in cleanup mode after this is used.
        /// </summary>
        private void btnTest_Click(object sender, RoutedEventArgs e)
        {
            if (_borderDownloader.Visibility == Visibility.Hidden)
            {
                _borderDownloader.Visibility = Visibility.Visible;
            }
            else
            {
                _borderDownloader.Visibility = Visibility.Hidden;
            }
        }

        private void _rectDownload_MouseEnter(object sender, System.Windows.Input.MouseEventArgs e)
        {
            _rectDownload.Fill = new SolidColorBrush(Color.FromArgb(100, 44, 44, 44));
        }

        private void _rectDownload_MouseLeave(object sender, System.Windows.Input.MouseEventArgs e)
        {
            _rectDownload.Fill = new SolidColorBrush(Color.FromArgb(0, 44, 44, 44));
        }

        private void _rectDownload_MouseLeftButtonDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            _rectDownload.Fill = new SolidColorBrush(Color.FromArgb(100, 44, 44, 28));
        }

        private void _rectDownload_MouseLeftButtonUp(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            _rectDownload.Fill = new SolidColorBrush(Color.FromArgb(100, 44, 44, 44));

            // From here on, Close and Cleanup both ask Downloader to cancel before leaving the
            // download view.
            _downloadMode = true;

            _borderDownloader.Visibility = Visibility.Visible;
        }



        private void _cmbBoxDevice_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Selection events raised before the constructor assigns _downloader find it null and
            // are ignored.
            if (_downloader != null)
            {
                _downloader._cmbBoxDevice_SelectionChanged();
            }
            
        }

        private void _cmbBoxVersion_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (_downloader != null)
            {
                _downloader._cmbBoxVersion_SelectionChanged();
            }
        }

        private void _lstVwDownloadColumnHeader_Click(object sender, RoutedEventArgs e)
        {
            // Unlike the combo-box handlers, these forwarders rely on _downloader already being
            // set.
            _downloader._lstVwDownloadColumnHeader_Click();
        }

        private void _btnDownload_Click(object sender, RoutedEventArgs e)
        {
            _downloader._btnDownload_Click();
        }

        private void _btnCancelDownload_Click(object sender, RoutedEventArgs e)
        {
            _downloader._btnCancelDownload_Click();
        }

        private void _btnDefault_Click(object sender, RoutedEventArgs e)
        {
            _downloader._btnDefault_Click();
        }

        private void _btnDirectory_Click(object sender, RoutedEventArgs e)
        {
            _downloader._btnDirectory_Click();
        }



        private void _rectCleanup_MouseEnter(object sender, System.Windows.Input.MouseEventArgs e)
        {
            _rectCleanup.Fill = new SolidColorBrush(Color.FromArgb(100, 44, 44, 44));
        }

        private void _rectCleanup_MouseLeave(object sender, System.Windows.Input.MouseEventArgs e)
        {
            _rectCleanup.Fill = new SolidColorBrush(Color.FromArgb(0, 44, 44, 44));
        }

        private void _rectCleanup_MouseLeftButtonDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            _rectCleanup.Fill = new SolidColorBrush(Color.FromArgb(100, 44, 44, 28));
        }

        private void _rectCleanup_MouseLeftButtonUp(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            _rectCleanup.Fill = new SolidColorBrush(Color.FromArgb(100, 44, 44, 44));

            // Returns to the cleanup view; in download mode this happens only when cancelDownload
            // succeeds, otherwise the panel and the mode stay as they are.
            if (_downloadMode)
            {
                if (_downloader.cancelDownload())
                {
                    _downloadMode = false;
                    _borderDownloader.Visibility = Visibility.Hidden;
                }
            }
            else
            {
                _borderDownloader.Visibility = Visibility.Hidden;
            }
        }
    }
}
