/*
 * Feature-action view model that hands execution and configuration of a custom action to the
 * action's Adapter, and acts only on a single selected feature. When the adapter is absent,
 * CanExecute and CanConfigure report false.
 */
using ESRI.ArcGIS.AppCore.Infrastructure.Framework;
using System.Collections.Generic;
using ESRI.ArcGIS.Client;
using System.Windows;

namespace ESRI.ArcGIS.AppCore.Widgets.FeatureActions
{
    internal class CustomActionViewModel : FeatureActionViewModel
    {
        #region Constructor

        public CustomActionViewModel(Models.FeatureActions.CustomAction action) : base(action)
        {
        }

        #endregion //Constructor

        #region Properties

        private Models.FeatureActions.CustomAction CustomAction
        {
            // Null when the wrapped Action is not a CustomAction.
            get { return Action as Models.FeatureActions.CustomAction; }
        }

        #endregion //Properties

        #region Methods

        public override bool CanExecute(DataSource dataSource, IList<Graphic> features)
        {
            // Exactly one feature is required; zero or several features disable the action.
            if (features.Count != 1)
                return false;

            if (CustomAction.Adapter == null)
                return false;

            return CustomAction.Adapter.CanExecute(dataSource, features[0]);
        }

        public override void Execute(DataSource dataSource, IList<Graphic> features)
        {
            if (features.Count != 1)
                return;

            // Adapter must be non-null here; with one feature it receives features[0].
            CustomAction.Adapter.Execute(dataSource, features[0]);
        }

        #endregion //Methods

        #region ViewModel Overrides

        public override bool CanConfigure
        {
            get
            {
                if (CustomAction.Adapter == null)
                    return false;

                return CustomAction.Adapter.CanConfigure;
            }
        }

        public override bool Configure(ViewModel owner)
        {
            // Adapter must be non-null here, as CanConfigure checks.
            return CustomAction.Adapter.Configure(owner);
        }
        #endregion //ViewModel Overrides
    }
}
