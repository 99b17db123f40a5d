/*
 * Event arguments carrying the Tag of a clicked chat notification.
 */
using System;

namespace IxraVan
{
    public class NewChatMessageClickedEventArgs : EventArgs
    {
        public string Tag { get; set; }
    }

}
