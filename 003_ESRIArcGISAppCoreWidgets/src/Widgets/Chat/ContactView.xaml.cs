/*
 * Code-behind for a contact entry whose message, rename and remove buttons forward to the matching
 * ContactViewModel actions.
 */
using ESRI.ArcGIS.AppCore.Widgets.Resources.Localization;
using Matrix;
using Matrix.Xml;
using Matrix.Xmpp;
using Matrix.Xmpp.Client;
using Matrix.Xmpp.Roster;
using ESRI.ArcGIS.AppCore.Infrastructure.Framework;
using System.Windows;
using System.Windows.Controls;
using ESRI.ArcGIS.AppCore.Infrastructure;
using ESRI.ArcGIS.Client;
using ESRI.ArcGIS.Client.Tasks;
using IQ = Matrix.Xmpp.Client.IQ;

namespace ESRI.ArcGIS.AppCore.Widgets.Widgets.Chat
{
    /// <summary>
    /// Interaction logic for ContactView.xaml
    /// </summary>
    internal partial class ContactView : UserControl
    {
        public ContactView()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Each handler casts DataContext, so the control must be bound to a ContactViewModel. A
        /// different type throws InvalidCastException, and a null DataContext throws
        /// NullReferenceException.
        /// </summary>
        private void MessageButton_Click(object sender, RoutedEventArgs e)
        {
            ((ContactViewModel)DataContext).StartDirectMessage();
        }

        private void RenameButton_Click(object sender, RoutedEventArgs e)
        {
            ((ContactViewModel)DataContext).RenameContact();
        }

        private void RemoveButton_Click(object sender, RoutedEventArgs e)
        {
            ((ContactViewModel)DataContext).RemoveContact();
        }
    }
}
