using System.Runtime.CompilerServices;

[assembly: InternalsVisibleTo("OperationsDashboard")]
[assembly: InternalsVisibleTo("ESRI.ArcGIS.OperationsDashboard")]
[assembly: InternalsVisibleTo("Dashboard.Tests")]
