/*
 * Presents a chat widget model to the view by turning the model's feature-action settings into
 * view models, tracking which screen is shown, and holding the user session and conversation
 * names. It starts on a sign-in screen, and each ActiveScreen change deactivates the old screen
 * before activating the new one. Widget_PropertyChanged keeps FeatureActions and
 * ClickFeatureAction in step with the model. Configure writes dialog results back to that model,
 * so the wrappers are rebuilt through the model's change notifications. Deactivate signs the
 * session out when one exists.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.ComponentModel.Composition;
using System.Linq;
using System.Linq.Expressions;
using System.Windows;
using ESRI.ArcGIS.AppCore.Infrastructure.Common;
using ESRI.ArcGIS.AppCore.Infrastructure.Framework;
using ESRI.ArcGIS.AppCore.Widgets.FeatureActions;
using ESRI.ArcGIS.AppCore.Widgets.Models;
using ESRI.ArcGIS.AppCore.Widgets.Widgets.Common;
using ESRI.ArcGIS.Client.Toolkit.DataSources;
using ESRI.ArcGIS.Client.Toolkit.Primitives;
using Matrix.Xmpp.Chatstates;
using Matrix.Xmpp.Client;
using Matrix.Xmpp.Muc;
using Matrix.Xmpp.Roster;

namespace ESRI.ArcGIS.AppCore.Widgets.Widgets.Chat
{
    internal class ChatWidgetViewModel : WidgetViewModel
    {
        private Models.ChatWidget _chatWidget;
        private AppCore.Infrastructure.Framework.ViewModel _activeScreen;
        private UserSession _userSession;
        private string[] _conversations;
        private string _activeConversation;

        public ChatWidgetViewModel(Models.ChatWidget chatWidget)
        {
            Widget = chatWidget;
            Widget.PropertyChanged += Widget_PropertyChanged;
            // Must be assigned before the two Find calls below, because they read the model
            // through the ChatWidget property, which returns this field.
            _chatWidget = chatWidget;

            FindFeatureActions();
            FindClickFeatureAction();

            ActiveScreen = new SignInViewModel(this);

            // Starts as an empty array rather than null, so readers and bindings of Conversations
            // see zero items before any conversation exists.
            Conversations = new string[0];
        }

        public Models.ChatWidget ChatWidget
        {
            get { return _chatWidget; }
        }

        public List<FeatureActionViewModel> FeatureActions { get; private set; }

        public FeatureActionViewModel ClickFeatureAction { get; private set; }

        public AppCore.Infrastructure.Framework.ViewModel ActiveScreen
        {
            get { return _activeScreen; }
            set
            {
                // The outgoing screen is deactivated before the field is replaced, and the
                // incoming one is activated after it is stored; view models that do not implement
                // IScreen are swapped without either call.
                if (_activeScreen != null && _activeScreen is IScreen)
                    ((IScreen)_activeScreen).Deactivate();

                SetProperty(ref _activeScreen, value, () => ActiveScreen);

                if (_activeScreen != null && _activeScreen is IScreen)
                    ((IScreen)_activeScreen).Activate();
            }
        }

        public UserSession UserSession
        {
            get { return _userSession; }
            set { SetProperty(ref _userSession, value, () => UserSession); }
        }

        public override void Deactivate()
        {
            // Without a session there is nothing to sign out, so deactivating before sign-in does
            // nothing.
            if (UserSession != null)
                UserSession.SignOut();
        }

        public string[] Conversations
        {
            get { return _conversations; }
            set { SetProperty(ref _conversations, value, () => Conversations); }
        }

        public string ActiveConversation
        {
            get { return _activeConversation; }
            set { SetProperty(ref _activeConversation, value, () => ActiveConversation); }
        }

        public override object[] Extensions
        {
            get
            {
                // Flattens each configured action to the object that identifies it: a CustomAction
                // contributes its adapter's Action, an AddinAction its AddinId, and any other
                // action the model object itself. The click action, if set, is appended after the
                // list, so two list actions plus a click action give three entries.
                List<object> extensionsList = new List<object>();

                if (ChatWidget.FeatureActions != null)
                {
                    foreach (Models.FeatureActions.FeatureAction featureAction in ChatWidget.FeatureActions)
                    {
                        if (featureAction is Models.FeatureActions.CustomAction)
                            extensionsList.Add(((Models.FeatureActions.CustomAction)featureAction).Adapter.Action);
                        else if (featureAction is Models.FeatureActions.AddinAction)
                            extensionsList.Add(((Models.FeatureActions.AddinAction)featureAction).AddinId);
                        else
                            extensionsList.Add(featureAction);
                    }
                }

                if (ChatWidget.ClickFeatureAction != null)
                {
                    if (ChatWidget.ClickFeatureAction is Models.FeatureActions.CustomAction)
                        extensionsList.Add(((Models.FeatureActions.CustomAction)ChatWidget.ClickFeatureAction).Adapter.Action);
                    else
                        if (ChatWidget.ClickFeatureAction is Models.FeatureActions.AddinAction)
                        extensionsList.Add(((Models.FeatureActions.AddinAction)ChatWidget.ClickFeatureAction).AddinId);
                    else
                        extensionsList.Add(ChatWidget.ClickFeatureAction);
                }

                return extensionsList.Count == 0 ? new object[0] : extensionsList.ToArray();
            }
        }

        void Widget_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Only the two feature-action properties cause a rebuild; other model changes are
            // ignored here.
            if (e.PropertyNameIs(() => ChatWidget.FeatureActions))
                FindFeatureActions();
            else if (e.PropertyNameIs(() => ChatWidget.ClickFeatureAction))
                FindClickFeatureAction();
        }

        private void FindFeatureActions()
        {
            FeatureActions = Common.Util.FindFeatureActions(ChatWidget.FeatureActions);
        }

        private void FindClickFeatureAction()
        {
            // A cleared model value clears the wrapper too, so the view does not keep a stale
            // click action.
            if (ChatWidget.ClickFeatureAction != null)
                ClickFeatureAction = WrapperFactory.CreateWrapper<FeatureActionViewModel>(ChatWidget.ClickFeatureAction);
            else
                ClickFeatureAction = null;
        }

        #region Configuration

        public override bool CanConfigure
        {
            get { return true; }
        }

        public override bool Configure(AppCore.Infrastructure.Framework.ViewModel owner, IList<DataSource> dataSources)
        {
            var dialog = new Config.ChatDialogViewModel(this);
            
            var result = DialogManager.ShowDialog(dialog, owner);
            // A cancelled or dismissed dialog leaves the model untouched and reports false.
            if (!result.GetValueOrDefault() || !result.HasValue)
                return false;

            // Caption is written to both the model and this view model so the displayed title and
            // the saved setting agree.
            ChatWidget.Caption = Caption = dialog.Caption;

            ChatWidget.FeatureActions = dialog.FeatureActionList.GetIncludedFeatureActions();
            // No selected click action in the dialog clears the model's click action.
            ChatWidget.ClickFeatureAction = dialog.SelectedClickFeatureAction == null ? null : dialog.SelectedClickFeatureAction.FeatureAction;
            
            return true;
        }

        #endregion
    }
}
