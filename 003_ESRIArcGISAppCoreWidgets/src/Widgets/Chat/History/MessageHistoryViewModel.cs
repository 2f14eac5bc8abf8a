/*
 * Groups consecutive chat messages from one sender under a single header. The header holds the
 * sender name, a background brush and a timestamp. The constructor adds the first message.
 * AppendMessage tells the caller whether a later message from the same sender can join this group.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq.Expressions;
using System.Windows.Media;
using ESRI.ArcGIS.AppCore.Infrastructure.Common;
using ESRI.ArcGIS.AppCore.Infrastructure.Framework;

namespace ESRI.ArcGIS.AppCore.Widgets.Widgets.Chat.History
{
    class MessageHistoryViewModel : ViewModel
    {
        protected DateTime _timeStamp;

        public MessageHistoryViewModel(string user, bool highlight, ViewModel messageVM)
        {
            Messages = new ObservableCollection<ViewModel>();
            _timeStamp = DateTime.Now;
            // Highlighted groups share one static brush, and the others use white.
            Highlight = highlight ? _sBrush : Brushes.White;
            From = user.ToTitleCase();
            Messages.Add(messageVM);
        }

        private static readonly Brush _sBrush = new SolidColorBrush(Color.FromRgb(245, 247, 250));

        public ObservableCollection<ViewModel> Messages { get; private set; }
        public Brush Highlight { get; internal set; }
        public string From { get; internal set; }

        public string TimeStamp
        {
            get
            {
                TimeSpan age = DateTime.Now - _timeStamp;
                // The time alone is shown only when the stamp falls after today's midnight. At
                // 09:00, a stamp from 08:30 is 30 minutes old, under the 540 minutes since
                // midnight, so only the time is shown. A stamp from 23:00 yesterday is 600 minutes
                // old, so the date is added.
                if (age.TotalDays < 1 && age.TotalMinutes < (DateTime.Now - DateTime.Today).TotalMinutes)
                    return _timeStamp.ToString("t");

                return _timeStamp.ToString("d") + " " + _timeStamp.ToString("t");
            }
        }

        public virtual bool AppendMessage(string user)
        {
            // The comparison ignores case, because From has been title-cased. On a match only the
            // timestamp is refreshed; the message itself is not added to Messages here.
            if (string.Compare(From, user, true) != 0) return false;
            _timeStamp = DateTime.Now;
            NotifyPropertyChanged(() => TimeStamp);
            return true;
        }
    }
}
