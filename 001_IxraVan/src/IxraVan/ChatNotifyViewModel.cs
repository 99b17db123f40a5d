/*
 * View model for an incoming-call notification. It carries the sender, message, tag and call type,
 * picks a phone or video label from resources, and lazily loads the icon image with a fallback.
 */
using System;
using System.Windows.Media.Imaging;
using System.Windows.Media;

namespace IxraVan
{
    public class ChatNotifyViewModel
    {
        protected BitmapImage _icon = null;

        public string From { get; set; }
        public string Message { get; set; }
        public string IconPath { get; set; }
        public string AssetURL { get; set; }
        public string Tag { get; set; }
        public Boolean IsVideoCall { get; set; }

        public ImageSource IconSource
        {
            get
            {
                // Loaded once and cached. If both attempts fail, _icon stays null and the next
                // read tries again.
                if (_icon == null)
                {
                    try
                    {
                        // Uri(string) requires an absolute URI, so a null or relative IconPath
                        // throws and the code falls back to the default icon.
                        _icon = new BitmapImage(new Uri(IconPath));
                    }
                    catch (Exception)
                    {
                        try
                        {
                            _icon = new BitmapImage(new Uri(DefaultIconImagePath, UriKind.Relative));
                        }
                        catch (Exception) { }
                    }
                }
                return _icon;
            }
        }

        public string DisplayLabel
        {
            get
            {
                if (!IsVideoCall)
                {
                    return pc_notification.Properties.Resources.IncomingZenreFenPhoneCall;
                }
                else
                {
                    return pc_notification.Properties.Resources.IncomingZenreFenVideoCall;
                }
            }
        }

        public string DefaultIconImagePath
        {
            get
            {
                // Pack URI into the resources of the pc-notif-helper assembly, resolved relative
                // to the application.
                return "/pc-notif-helper;component/Resources/chat.ico";
            }
        }
    }
}
