using System.Runtime.CompilerServices;

[assembly: InternalsVisibleTo("ESRI.ArcGIS.AppCore.Widgets")]
[assembly: InternalsVisibleTo("OperationsDashboard")]
[assembly: InternalsVisibleTo("ESRI.ArcGIS.OperationsDashboard")]
[assembly: InternalsVisibleTo("Dashboard.Tests")]
