/*
 * Holds the web controls of self-hosted add-ins and disposes each control when it is removed from
 * the collection or when the view model is deactivated.
 */
using System.Collections.ObjectModel;
using ESRI.ArcGIS.AppCore.Controls;
using ESRI.ArcGIS.AppCore.Infrastructure.Framework;

namespace ESRI.ArcGIS.AppCore.Widgets
{
    internal class AddinsHostViewModel : ViewModel
    {
        public AddinsHostViewModel()
        {
            SelfHostedAddins = new ObservableCollection<WebControl>();
            SelfHostedAddins.CollectionChanged += SelfHostedAddins_CollectionChanged;
        }

        /// <summary>
        /// Disposes every control itself before calling Clear, because Clear raises a Reset action
        /// that the change handler ignores.
        /// </summary>
        public void DeActivate()
        {
            foreach (WebControl webControl in SelfHostedAddins)
                webControl.Dispose();
            SelfHostedAddins.Clear();
        }

        /// <summary>
        /// Only Remove actions dispose the old items; Replace and Reset leave disposal of the old
        /// controls to the caller.
        /// </summary>
        void SelfHostedAddins_CollectionChanged(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
        {
            switch (e.Action)
            {
                case System.Collections.Specialized.NotifyCollectionChangedAction.Remove:
                    foreach (var item in e.OldItems)
                        ((WebControl)item).Dispose();
                    break;
                default:
                    break;
            }
        }

        public ObservableCollection<WebControl> SelfHostedAddins { get; protected set; }
    }
}
