/*
 * Event data for a find-on-page request: the text to search for and a Next flag.
 */
using System;

namespace IxraVan
{
    public class FindOnPageEventArgs : EventArgs
    {
        public string Text { get; set; }
        public bool Next { get; set; }
    }
}
