using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Animation;

namespace ESRI.ArcGIS.AppCore.Controls
{
    /// <summary>
    /// This is a special content control provides the user to navigate within the application. 
    /// It caches the user visual.
    /// </summary>
    public class CachedContentControl : ContentControl
    {
        /// <summary>
        /// These names must match parts in the control template; any missing part turns the content
        /// transition off.
        /// </summary>
        private const string ContentPresenterName = "ContentPresenter";
        private const string snapshotPresenter = "SnapshotPresenter";
        private const string RootElementName = "LayoutRoot";
        /// <summary>
        /// Looked up as a resource, not a template part, so it must be reachable from this
        /// control's resource scope.
        /// </summary>
        private const string StoryboardName = "VisibilityStory";

        /// <summary>
        /// Initializes a new instance of the <see cref="CachedContentControl" /> class.
        /// </summary>
        public CachedContentControl()
        {
            DefaultStyleKey = typeof(CachedContentControl);
            // Uses the main window's presentation source when it already has one, otherwise the
            // identity transform. M11 of 1.25 gives DpiX of 120.
            PresentationSource source = PresentationSource.FromVisual(Application.Current.MainWindow);
            Matrix matrix = source != null && source.CompositionTarget != null ? source.CompositionTarget.TransformToDevice : Matrix.Identity;
            DpiX = matrix.M11 * 96;
            DpiY = matrix.M22 * 96;
        }

        static CachedContentControl()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(CachedContentControl), new FrameworkPropertyMetadata(typeof(CachedContentControl)));
        }

        private ContentPresenter _snapshotPresenter;
        private ContentPresenter _contentPresenter;
        private FrameworkElement _layoutRoot;
        private Storyboard _storyBoard;
        private readonly double DpiX;
        private readonly double DpiY;

        public override void OnApplyTemplate()
        {
            _contentPresenter = Template.FindName(CachedContentControl.ContentPresenterName, this) as ContentPresenter;
            _snapshotPresenter = Template.FindName(snapshotPresenter, this) as ContentPresenter;
            _layoutRoot = Template.FindName(RootElementName, this) as FrameworkElement;
            // The storyboard is run against the layout root, so its targets resolve inside the
            // template.
            _storyBoard = FindResource(StoryboardName) as Storyboard;
            base.OnApplyTemplate();
        }

        /// <summary>
        /// Handles the content change event and caches the visual to transition between the
        /// two views.
        /// </summary>
        /// <param name="oldContent">old content.</param>
        /// <param name="newContent">new content.</param>
        protected override void OnContentChanged(object oldContent, object newContent)
        {
            // Without all template parts the content still changes, only without the transition.
            base.OnContentChanged(oldContent, newContent);

            if (_contentPresenter == null || _snapshotPresenter == null || _layoutRoot == null || _storyBoard == null)
            {
                return;
            }

            // The snapshot presenter keeps showing the outgoing content while the storyboard
            // brings in the new one.
            _snapshotPresenter.Content = oldContent;
            // SnapshotAndReplace takes over any transition still running, so quick successive
            // changes start the fade again rather than stacking.
            _storyBoard.Begin(_layoutRoot, HandoffBehavior.SnapshotAndReplace);
        }
    }
}
