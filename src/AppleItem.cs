/*
 * Holds one downloadable firmware file as read from the JSON reply, plus the per-row state the
 * download list shows: size text, progress text and checkbox state. Setting url derives filename,
 * and setting filesize derives the size text and resets the progress text. The three UI-facing
 * properties raise PropertyChanged, so bound rows update when Downloader changes them.
 */
using System;
using System.ComponentModel;

using System.Runtime.CompilerServices;

namespace iTunesCleanup
{
   class AppleItem : INotifyPropertyChanged
    {
        /// <summary>
        /// Private, so instances come from the JSON deserializer in Downloader, which can use a
        /// non-public parameterless constructor. Each item starts ticked and enabled.
        /// </summary>
        private AppleItem()
        {
            _downloadProgress = "0%";
            downloadSelected = true;
            checkBoxEnable = true;
        }

        public string identifier
        {
            get;
            set;
        }

        public string version
        {
            get;
            set;
        }

        public string strFilesize
        {
            get;
            set;
        }

        public string filename
        {
            get;
            set;
        }         

        private long fsize;
        public long filesize
        {
            get { return fsize; }
            // Keeps the size text and progress text in step with the size; progress resets to
            // "0.00B/" plus the size, which replaces the "0%" set at construction.
            set { fsize = value; strFilesize = byteToUnitizedStringValue(fsize); setDownloadProgress(0); }
        }

        private string _url;
        public string url
        {
            get { return _url; }
            set { _url = value; filename = createFilenameFromURL(_url); }
        }

        public string uploaddate
        {
            get;
            set;
        }


        private string _downloadProgress;
        public string downloadProgress
        {
            get { return _downloadProgress; }
            set 
            { 
                _downloadProgress = value;
                NotifyPropertyChanged("downloadProgress");
            }
        }

        public void setDownloadProgress(Int64 bytesReceived)
        {
            // Example: 1536 bytes received of a 3221225472-byte file reads "1.50KB/3.00GB".
            downloadProgress = byteToUnitizedStringValue(bytesReceived) + "/" + byteToUnitizedStringValue(fsize);
        }

        private string createFilenameFromURL(string url)
        {
            string[] output = url.Split('/');
            return output[output.Length - 1];
        }

        private string byteToUnitizedStringValue(Int64 byteCount)
        {
            // Picks the largest unit the count reaches and prints two decimals, so 1536 gives
            // "1.50KB" and 500 gives "500.00B". Negative counts fall through to bytes, and the
            // decimal separator follows the current culture.
            Int64 oneGB = 1024 * 1024 * 1024;
            Int64 oneMB = (1024 * 1024);
            Int64 oneKB = 1024;
            double storageValue;
            string units = "";

            if (byteCount >= oneGB)
            {
                storageValue = (double)byteCount / oneGB;
                units = "GB";
            }
            else if (byteCount >= oneMB)
            {
                storageValue = (double)byteCount / oneMB;
                units = "MB";
            }
            else if (byteCount >= oneKB)
            {
                storageValue = (double)byteCount / oneKB;
                units = "KB";
            }
            else
            {
                storageValue = byteCount;
                units = "B";
            }

            units = storageValue.ToString("0.00") + units;
            return units;
        }

        private bool downloadSelected;
        public bool download
        {
            get { return downloadSelected; }
            set 
            { 
                downloadSelected = value;
                NotifyPropertyChanged("download");
            }
        }

        private bool checkBoxEnable;
        public bool chkBxEnable
        {
            get { return checkBoxEnable; }
            set
            {
                checkBoxEnable = value;
                NotifyPropertyChanged("chkBxEnable");
            }
        }




        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Callers pass the name explicitly; the attribute fills it in only when the name is
        /// omitted.
        /// </summary>
        private void NotifyPropertyChanged([CallerMemberName] String propertyName = "")
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }
    }
}
