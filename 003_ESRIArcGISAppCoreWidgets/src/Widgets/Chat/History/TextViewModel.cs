/*
 * Holds the display text of one ordinary chat message.
 */
using System.Diagnostics.CodeAnalysis;
using ESRI.ArcGIS.AppCore.Infrastructure.Framework;
using Matrix.Xmpp.Client;

namespace ESRI.ArcGIS.AppCore.Widgets.Widgets.Chat.History
{
    class TextViewModel : ViewModel
    {
        private string _message;

        public TextViewModel([SuppressMessage("Microsoft.Naming", "CA1720:IdentifiersShouldNotContainTypeNames", MessageId = "object")] Message message)
        {
            // XHTML content is preferred and its inner markup is kept as is. Only when it is
            // absent is the plain body used.
            if (message.XHtml != null)
                Message = message.XHtml.Body.InnerXHtml;
            else
                Message = message.Body;
        }

        public string Message
        {
            get
            {
                return _message;
            }

            set
            {
                SetProperty(ref _message, value, "Message");
            }
        }
    }
}
