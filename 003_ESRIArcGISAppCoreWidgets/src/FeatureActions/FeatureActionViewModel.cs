/*
 * Serves as the base for feature action view models. Each subclass decides availability and
 * behavior for a data source and a selected feature list. Display name, description and image come
 * from the wrapped action, and configuration is off unless a subclass overrides it. Create builds
 * the wrapper through WrapperFactory.
 */
using System;
using System.Collections.Generic;
using ESRI.ArcGIS.AppCore.Infrastructure.Framework;
using ESRI.ArcGIS.AppCore.Widgets.Infrastructure;
using ESRI.ArcGIS.AppCore.Widgets.Models.FeatureActions;
using ESRI.ArcGIS.Client;

namespace ESRI.ArcGIS.AppCore.Widgets.FeatureActions
{
    internal abstract class FeatureActionViewModel : ViewModel
    {
        /// <summary>
        /// The subclasses shown also re-check their key conditions in Execute.
        /// </summary>
        public abstract bool CanExecute(DataSource dataSource, IList<Graphic> features);
        public abstract void Execute(DataSource dataSource, IList<Graphic> features);

        protected FeatureActionViewModel(FeatureAction action)
        {
            Action = action;
        }

        public FeatureAction Action { get; protected set; }

        public virtual string DisplayName
        {
            get
            {
                return Action.GetDisplayName();
            }
        }

        public virtual string Description
        {
            get
            {
                return Action.GetDescription();
            }
        }

        public virtual string ImagePath
        {
            get
            {
                return Action.GetImagePath();
            }
        }

        /// <summary>
        /// Configure should be offered only when this is true; the default returns false and
        /// Configure does nothing.
        /// </summary>
        public virtual bool CanConfigure
        {
            get
            {
                return false;
            }
        }

        public virtual bool Configure(ViewModel owner)
        {
            return false;
        }

        #region Factory
        /// <summary>
        /// Delegates the choice of concrete view model for the action to WrapperFactory.
        /// </summary>
        static internal FeatureActionViewModel Create(FeatureAction action)
        {
            return WrapperFactory.CreateWrapper<FeatureActionViewModel>(action);
        }
        #endregion
    }
}
