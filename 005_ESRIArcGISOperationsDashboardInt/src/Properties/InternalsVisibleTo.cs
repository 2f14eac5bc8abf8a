using System.Runtime.CompilerServices;

[assembly: InternalsVisibleTo("ESRI.ArcGIS.OperationsDashboard")]
[assembly: InternalsVisibleTo("Dashboard.Tests")]
