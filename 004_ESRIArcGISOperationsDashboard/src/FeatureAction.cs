using System;
using System.Linq;
using ESRI.ArcGIS.Client;
using ESRI.ArcGIS.AppCore.Widgets.Models.FeatureActions;
using ESRI.ArcGIS.AppCore.Widgets.FeatureActions;
using ESRI.ArcGIS.AppCore.Widgets;
using ESRI.ArcGIS.AppCore.Infrastructure.Framework;
using System.Windows;

namespace ESRI.ArcGIS.OperationsDashboard
{
    /// <summary>
    /// Provides logic to handle features being selected in the map.
    /// </summary>
    public class FeatureAction : IFeatureAction
    {
        /// <summary>
        /// Only subclasses and this assembly can wrap an inner view model, so every public action
        /// is one of the built-in kinds below.
        /// </summary>
        internal FeatureAction(ESRI.ArcGIS.AppCore.Widgets.FeatureActions.FeatureActionViewModel internalFeatureAction)
        {
            InternalFeatureAction = internalFeatureAction;
        }

        internal FeatureActionViewModel InternalFeatureAction { get; private set; }

        /// <summary>
        /// Determines if the configuration interface is provided for this feature action.
        /// </summary>
        public bool CanConfigure
        {
            get { return InternalFeatureAction.CanConfigure; }
        }

        /// <summary>
        /// True on accept, false on cancel.
        /// </summary>        
        public bool Configure(Window owner)
        {
            // The owner window's view model is passed on to the inner action, which finds the
            // window by it.
            return InternalFeatureAction.Configure(owner == null ? null : owner.DataContext as ViewModel);
        }

        /// <summary>
        /// Determines whether the specified feature is capable of executing this action.
        /// </summary>
        public bool CanExecute(DataSource dataSource, Graphic feature)
        {
            // The single feature is wrapped in a one-element array because the inner action works
            // on feature sets. A null dataSource throws here before the inner action runs.
            return InternalFeatureAction.CanExecute(dataSource.InternalDataSource, new Graphic[] { feature });
        }

        /// <summary>
        /// Performs the intended action on the specified feature.
        /// </summary>
        public void Execute(DataSource dataSource, Graphic feature)
        {
            // Same one-element wrapping as CanExecute; a null dataSource throws before anything
            // executes.
            InternalFeatureAction.Execute(dataSource.InternalDataSource, new Graphic[] { feature });
        }
    }

    /// <summary>
    /// Displays directions from the selected feature.
    /// </summary>
    public sealed class DirectionsFromFeatureAction : FeatureAction
    {
        /// <summary>
        /// Initializes a new instance of DirectionsFromFeatureAction.
        /// </summary>
        public DirectionsFromFeatureAction()
            : base(WrapperFactory.CreateWrapper<FeatureActionViewModel>(new DirectionsFromAction()))
        {
        }

        /// <summary>
        /// Lets the host wrap an existing inner view model instead of building a new action.
        /// </summary>
        internal DirectionsFromFeatureAction(DirectionsFromActionViewModel internalFeatureAction)
            : base(internalFeatureAction)
        {
        }
    }

    /// <summary>
    /// Displays directions to the selected feature.
    /// </summary>
    public sealed class DirectionsToFeatureAction : FeatureAction
    {
        /// <summary>
        /// Initializes a new instance of DirectionsToFeatureAction.
        /// </summary>
        public DirectionsToFeatureAction()
            : base(WrapperFactory.CreateWrapper<FeatureActionViewModel>(new DirectionsToAction()))
        {
        }

        internal DirectionsToFeatureAction(DirectionsToActionViewModel internalFeatureAction)
            : base(internalFeatureAction)
        {
        }
    }

    /// <summary>
    /// Follows the selected feature;
    /// panning and zooming to the feature as it moves.
    /// </summary>
    public sealed class FollowFeatureAction : FeatureAction
    {
        /// <summary>
        /// Initializes a new instance of class FollowFeatureAction.
        /// </summary>
        public FollowFeatureAction()
            : base(WrapperFactory.CreateWrapper<FeatureActionViewModel>(new FollowAction()))
        {
        }

        internal FollowFeatureAction(FollowActionViewModel internalFeatureAction)
            : base(internalFeatureAction)
        {
        }
    }

    /// <summary>
    /// Highlights the selected feature.
    /// </summary>
    public sealed class HighlightFeatureAction : FeatureAction
    {
        /// <summary>
        /// Initializes a new instance of class HighlightFeatureAction.
        /// </summary>
        public HighlightFeatureAction()
            : base(WrapperFactory.CreateWrapper<FeatureActionViewModel>(new HighlightAction()))
        {
        }

        internal HighlightFeatureAction(HighlightActionViewModel internalFeatureAction)
            : base(internalFeatureAction)
        {
        }

        private HighlightAction HighlightAction
        {
            // The cast throws if InternalFeatureAction is not a HighlightActionViewModel; the
            // as-cast then yields null when its Action is not a HighlightAction, and UpdateExtent
            // would throw on that null.
            get { return ((HighlightActionViewModel)InternalFeatureAction).Action as HighlightAction; }
        }

        /// <summary>
        /// Gets or sets a value indicating how the map extent is updated.
        /// </summary>
        public UpdateExtentType UpdateExtent
        {
            get
            {
                return ToExternal(HighlightAction.UpdateExtent);
            }
            set
            {
                HighlightAction.UpdateExtent = ToInternal(value);
            }
        }

        /// <summary>
        /// Any value outside None, Pan and Zoom, such as a value cast from an int, is stored as
        /// None rather than rejected.
        /// </summary>
        private ESRI.ArcGIS.AppCore.Widgets.Models.FeatureActions.UpdateExtentType ToInternal(UpdateExtentType updateExtentType)
        {
            switch (updateExtentType)
            {
                case UpdateExtentType.None:
                    return ArcGIS.AppCore.Widgets.Models.FeatureActions.UpdateExtentType.None;
                case UpdateExtentType.Pan:
                    return ArcGIS.AppCore.Widgets.Models.FeatureActions.UpdateExtentType.Pan;
                case UpdateExtentType.Zoom:
                    return ArcGIS.AppCore.Widgets.Models.FeatureActions.UpdateExtentType.Zoom;
                default:
                    return ArcGIS.AppCore.Widgets.Models.FeatureActions.UpdateExtentType.None;
            }
        }

        /// <summary>
        /// Unknown inner values read back as None, so a round trip never yields an unnamed value.
        /// </summary>
        private UpdateExtentType ToExternal(ESRI.ArcGIS.AppCore.Widgets.Models.FeatureActions.UpdateExtentType updateExtentType)
        {
            switch (updateExtentType)
            {
                case ArcGIS.AppCore.Widgets.Models.FeatureActions.UpdateExtentType.None:
                    return UpdateExtentType.None;
                case ArcGIS.AppCore.Widgets.Models.FeatureActions.UpdateExtentType.Pan:
                    return UpdateExtentType.Pan;
                case ArcGIS.AppCore.Widgets.Models.FeatureActions.UpdateExtentType.Zoom:
                    return UpdateExtentType.Zoom;
                default:
                    return UpdateExtentType.None;
            }
        }
    }

    /// <summary>
    /// Pans the map to the selected feature.
    /// </summary>
    public sealed class PanToFeatureAction : FeatureAction
    {
        /// <summary>
        /// Initializes a new instance of class PanToFeatureAction.
        /// </summary>
        public PanToFeatureAction()
            : base(WrapperFactory.CreateWrapper<FeatureActionViewModel>(new PanToAction()))
        {
        }

        internal PanToFeatureAction(PanToActionViewModel internalFeatureAction)
            : base(internalFeatureAction)
        {
        }
    }

    /// <summary>
    /// Selects the current feature.
    /// </summary>
    public sealed class SelectFeatureAction : FeatureAction
    {
        /// <summary>
        /// Initializes a new instance of class SelectFeatureAction.
        /// </summary>
        public SelectFeatureAction()
            : base(WrapperFactory.CreateWrapper<FeatureActionViewModel>(new SelectAction()))
        {
        }

        internal SelectFeatureAction(SelectActionViewModel internalFeatureAction)
            : base(internalFeatureAction)
        {
        }
    }

    /// <summary>
    /// Notifies chat recipients of the selected feature.
    /// </summary>
    public sealed class SendToChatFeatureAction : FeatureAction
    {
        /// <summary>
        /// Initializes a new instance of class SendToChatFeatureAction.
        /// </summary>
        public SendToChatFeatureAction()
            : base(WrapperFactory.CreateWrapper<FeatureActionViewModel>(new SendToChatAction()))
        {
        }

        internal SendToChatFeatureAction(SendToChatActionViewModel internalFeatureAction)
            : base(internalFeatureAction)
        {
        }
    }

    /// <summary>
    /// Shows the Operations Dashboard popup window for the selected feature.
    /// </summary>
    public sealed class ShowPopupFeatureAction : FeatureAction
    {
        /// <summary>
        /// Initializes a new instance of class ShowPopupFeatureAction.
        /// </summary>
        public ShowPopupFeatureAction()
            : base(WrapperFactory.CreateWrapper<FeatureActionViewModel>(new ShowPopupAction()))
        {
        }

        internal ShowPopupFeatureAction(ShowPopupActionViewModel internalFeatureAction)
            : base(internalFeatureAction)
        {
        }
    }

    /// <summary>
    /// Zooms the map to the selected feature.
    /// </summary>
    public sealed class ZoomToFeatureAction : FeatureAction
    {
        /// <summary>
        /// Initializes a new instance of class ZoomToFeatureAction.
        /// </summary>
        public ZoomToFeatureAction()
            : base(WrapperFactory.CreateWrapper<FeatureActionViewModel>(new ZoomToAction()))
        {
        }

        internal ZoomToFeatureAction(ZoomToActionViewModel internalFeatureAction)
            : base(internalFeatureAction)
        {
        }
    }
}
