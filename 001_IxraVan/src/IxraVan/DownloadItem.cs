/*
 * Bindable model for one download row whose whole state is encoded in Percentage: 0 to 99 in
 * progress, 100 or more complete, -1 progress unknown, -2 cancelled. Setting Percentage raises
 * change notifications for every derived flag and visibility, so the bound row updates all at
 * once.
 */
using System.ComponentModel;
using System.IO;
using System.Windows;

namespace IxraVan
{

    public class DownloadItem : INotifyPropertyChanged
    {
        static int Cancelled = -2;
        static int Indeterminate = -1;

        public DownloadItem(int downloadid)
        {
            this.FullPath = "";
            this.Percentage = 0;
            this.DownloadID = downloadid;
        }
        public event PropertyChangedEventHandler PropertyChanged;

        public int DownloadID { get; set; }
        /// <summary>
        /// Neither this nor DownloadID raises PropertyChanged, so FullPath should be set before the
        /// item is bound for FileName to show it.
        /// </summary>
        public string FullPath { get; set; }
        /// <summary>
        /// Example: setting -2 makes canceled true, InProgressVisibility Collapsed and
        /// CanceledVisibility Visible; setting 100 leaves only CompletedVisibility Visible.
        /// </summary>
        public int Percentage {
            get
            {
                return this._percentage;
            }
            set
            {
                this._percentage = value;
                
                OnPropertyChanged("Percentage");
                OnPropertyChanged("complete");
                OnPropertyChanged("canceled");
                OnPropertyChanged("indeterminate");

                OnPropertyChanged("InProgressVisibility");
                OnPropertyChanged("CompletedVisibility");
                OnPropertyChanged("CanceledVisibility");
            }
        }

        private int _percentage;

        public bool canceled
        {
            get {
                return this.Percentage == Cancelled;
            }
        }
        public bool complete {
            get
            {
                return this.Percentage >= 100;
            }
        }
        public bool indeterminate
        {
            get
            {
                return this.Percentage == Indeterminate;
            }
        }
        public string FileName
        {
            get
            {
                return Path.GetFileName(this.FullPath);
            }
        }

        public void OnPropertyChanged(string name)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(name));
            }
        }

        public Visibility InProgressVisibility
        {
            get
            {
                // Every value below 100 except -2 counts as in progress, including -1 and any
                // other negative number.
                return this.canceled || this.complete ? Visibility.Collapsed : Visibility.Visible;
            }
        }

        public Visibility CanceledVisibility
        {
            get
            {
                return this.canceled ? Visibility.Visible : Visibility.Collapsed;
            }
        }

        public Visibility CompletedVisibility
        {
            get
            {
                return this.complete ? Visibility.Visible : Visibility.Collapsed;
            }
        }
    }
}
