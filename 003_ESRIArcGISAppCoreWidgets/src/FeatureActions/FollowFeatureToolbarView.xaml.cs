/*
 * Forwards the Resume, Suspend and Stop clicks to the FollowFeatureToolbarViewModel in
 * DataContext, which holds the following state. ViewModel casts DataContext afresh on each click,
 * so it must be of that type before any button is pressed.
 */
namespace ESRI.ArcGIS.AppCore.Widgets.FeatureActions
{
    using System.Windows;
    using System.Windows.Controls;

    internal partial class FollowFeatureToolbarView : UserControl
    {
        public FollowFeatureToolbarView()
        {
            InitializeComponent();
        }

        private FollowFeatureToolbarViewModel ViewModel
        {
            get { return (FollowFeatureToolbarViewModel)DataContext; }
        }

        private void Resume_Click(object sender, RoutedEventArgs e)
        {
            ViewModel.Resume();
        }

        private void Suspend_Click(object sender, RoutedEventArgs e)
        {
            ViewModel.Suspend();
        }

        private void Stop_Click(object sender, RoutedEventArgs e)
        {
            ViewModel.Stop();
        }
    }
}
