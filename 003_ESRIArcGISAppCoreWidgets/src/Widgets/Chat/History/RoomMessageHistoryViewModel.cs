/*
 * A room history entry that holds one message with a given timestamp. It never merges later
 * messages and reports whether that message is a system notice.
 */
using System;
using ESRI.ArcGIS.AppCore.Infrastructure.Framework;

namespace ESRI.ArcGIS.AppCore.Widgets.Widgets.Chat.History
{
    class RoomMessageHistoryViewModel : MessageHistoryViewModel
    {
        public RoomMessageHistoryViewModel(string user, bool highlight, ViewModel messageVM, DateTime timeStamp) :
            base(user, highlight, messageVM)
        {
            // The base constructor sets the stamp to now, so it is replaced here with the supplied
            // time.
            _timeStamp = timeStamp;
        }

        public override bool AppendMessage(string user)
        {
            // Room entries are never grouped, so every room message gets its own entry.
            return false;
        }

        public ViewModel Message
        {
            get
            {
                // The base constructor always adds the message as the first item.
                return Messages[0];
            }
        }

        public bool IsSystemMessage
        {
			get
			{
                if (Message as RoomSystemTextViewModel != null)
                    return true;

			    return false;
			}
        }
    }
}
