/*
 * Tells the downloads window's handler which item and which action the user chose; ClearFinished
 * comes with a null item.
 */
using System;

namespace IxraVan
{
    public class DownloadEventArgs : EventArgs
    {
        public enum DownloadEvent
        {
            Cancel,
            Reveal,
            ClearFinished
        }
        public DownloadItem DownloadItem { get; set; }
        public DownloadEvent Operation { get; set; }
    }
}
