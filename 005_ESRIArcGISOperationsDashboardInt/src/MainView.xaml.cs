/*
 * Code-behind half of the MainView view; its constructor just builds the interface declared in the
 * paired XAML.
 */
using System.Windows;
using System.Windows.Controls;
using ESRI.ArcGIS.Client.Symbols;
using ESRI.ArcGIS.Client;
using ESRI.ArcGIS.Client.Tasks;
using ESRI.ArcGIS.Client.Geometry;
using Microsoft.Win32;
using System.Windows.Controls.Primitives;
namespace ESRI.ArcGIS.OperationsDashboard.Internal
{
	partial class MainView
	{
		public MainView()
		{
            // Named XAML elements stay null until this call creates them.
            this.InitializeComponent();
		}

	}
}
