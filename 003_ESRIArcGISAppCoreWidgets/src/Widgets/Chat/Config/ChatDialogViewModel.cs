/*
 * Holds the state of the chat widget's settings dialog, seeded from a ChatWidgetViewModel: the
 * caption, the list of feature actions and the choice of click action. The constructor composes
 * itself against the add-in container first, filling the imported feature-action exports that
 * SetupClickFeatureAction then turns into click-action choices. After the dialog is accepted,
 * ChatWidgetViewModel.Configure reads Caption, FeatureActionList and SelectedClickFeatureAction
 * back.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel.Composition;
using System.Configuration;
using System.Diagnostics;
using System.Linq.Expressions;
using System.Windows;
using ESRI.ArcGIS.AppCore.Infrastructure.Framework;
using ESRI.ArcGIS.AppCore.Widgets.Models.FeatureActions;
using ESRI.ArcGIS.AppCore.Widgets.Widgets.Common;
using ESRI.ArcGIS.Client.Geometry;
using ESRI.ArcGIS.Client.Symbols;
using Symbol = ESRI.ArcGIS.Client.Symbols.Symbol;

namespace ESRI.ArcGIS.AppCore.Widgets.Widgets.Chat.Config
{
    internal class ChatDialogViewModel : DialogViewModel
    {
        private FeatureActionListItemViewModel _selectedClickFeatureAction;
        private string _caption;

        /// <summary>
        /// Filled by ComposeParts with the exports under this contract name; NonShared gives this
        /// dialog its own instances rather than ones shared with other importers.
        /// </summary>
        [ImportMany("ESRI.ArcGIS.OperationsDashboard.FeatureAction", RequiredCreationPolicy = CreationPolicy.NonShared,
            AllowRecomposition = true)]
        private List<Lazy<object, IFeatureActionMetadata>> _featureActions { get; set; }

        public ChatDialogViewModel(ChatWidgetViewModel initialValue)
        {
            // Must run before SetupClickFeatureAction, which reads the imported exports.
            AttributedModelServices.ComposeParts(AddInHelper.CompositionContainer, this);

            FeatureActionList = new FeatureActionListViewModel(initialValue.ChatWidget.FeatureActions);

            ClickFeatureActions = new ObservableCollection<FeatureActionListItemViewModel>();

            Caption = initialValue.Caption;

            SetupClickFeatureAction(initialValue);
        }

        public FeatureActionListViewModel FeatureActionList { get; private set; }

        public FeatureActionListItemViewModel SelectedClickFeatureAction
        {
            get { return _selectedClickFeatureAction; }
            set
            {
                SetProperty(ref _selectedClickFeatureAction, value, () => SelectedClickFeatureAction);
                // CanConfigureClickFeatureAction depends on the selection, so the view is told to
                // re-read it whenever the selection changes.
                NotifyPropertyChanged(() => CanConfigureClickFeatureAction);
            }
        }

        public ObservableCollection<FeatureActionListItemViewModel> ClickFeatureActions { get; private set; }

        public bool CanConfigureClickFeatureAction
        {
            get { return SelectedClickFeatureAction.CanConfigure; }
        }

        public void ConfigureClickFeatureAction()
        {
            SelectedClickFeatureAction.Configure();
        }

        public string Caption
        {
            get { return _caption; }
            set { SetProperty(ref _caption, value, () => Caption); }
        }

        private void SetupClickFeatureAction(ChatWidgetViewModel initialValue)
        {
            // Starts as a copy of all exports; the one matched to the widget's current click
            // action is removed so it is not listed a second time as a fresh entry.
            List<Lazy<object, IFeatureActionMetadata>> unusedFeatureActions = new List<Lazy<object, IFeatureActionMetadata>>();
            if (_featureActions != null)
                unusedFeatureActions.AddRange(_featureActions);

            if (initialValue.ChatWidget.ClickFeatureAction != null)
            {
                foreach (Lazy<object, IFeatureActionMetadata> featureAction in _featureActions)
                {
                    object explorerConfiguration = null;

                    // A CustomAction is matched by the runtime type of its adapter's Action, any
                    // other action by the model object's own type; the types must be equal, so a
                    // subclass does not match.
                    if (initialValue.ChatWidget.ClickFeatureAction is Models.FeatureActions.CustomAction)
                        explorerConfiguration = ((Models.FeatureActions.CustomAction)initialValue.ChatWidget.ClickFeatureAction).Adapter.Action;
                    else
                        explorerConfiguration = initialValue.ChatWidget.ClickFeatureAction;

                    if (explorerConfiguration != null && explorerConfiguration.GetType() == featureAction.Value.GetType())
                    {
                        // The matched entry wraps the existing configuration rather than a new
                        // export instance, is added first and becomes the selection.
                        var viewModel = new FeatureActionListItemViewModel(null, explorerConfiguration, featureAction.Metadata);
                        ClickFeatureActions.Add(viewModel);
                        SelectedClickFeatureAction = viewModel;
                        unusedFeatureActions.Remove(featureAction);
                        break;
                    }
                }
            }

            foreach (Lazy<object, IFeatureActionMetadata> featureAction in unusedFeatureActions)
                ClickFeatureActions.Add(new FeatureActionListItemViewModel(null, featureAction));

            // When nothing matched, the first listed choice becomes the default selection.
            if (SelectedClickFeatureAction == null)
                SelectedClickFeatureAction = ClickFeatureActions[0];
        }

        public void ShowHelp()
        {
            // Opens the chat widget help page under the base address from the helpUrl app setting,
            // using the system's default handler.
            Process.Start(new ProcessStartInfo("" + System.Configuration.ConfigurationManager.AppSettings["helpUrl"] + "windows-desktop/author/chat-widget.htm"));
        }
    }
}
