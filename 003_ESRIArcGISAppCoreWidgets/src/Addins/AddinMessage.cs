using System.Collections.Generic;
using System.Runtime.Serialization;

namespace ESRI.ArcGIS.AppCore.Widgets.Addins
{
    /// <summary>
    /// A message posted to an add-in's page: the host function it answers or raises, its
    /// arguments, and the ids that pair a request with its answer.
    /// </summary>
    [DataContract]
    internal class AddinMessage
    {
        public AddinMessage(string functionName)
        {
            FunctionName = functionName;
        }

        [DataMember(Name = "functionName")]
        public string FunctionName { get; private set; }

        [DataMember(Name = "args")]
        public Dictionary<string, object> Args { get; set; }

        [DataMember(Name = "clientMessageId")]
        public long? ClientMessageId { get; set; }

        [DataMember(Name = "hostMessageId")]
        public long? HostMessageId { get; set; }
    }

    /// <summary>
    /// A data source as an add-in sees it.
    /// </summary>
    [DataContract]
    internal class AddinDatasource
    {
        public AddinDatasource(DataSource dataSource)
        {
            Id = dataSource.Id;
            Name = dataSource.Name;
        }

        [DataMember(Name = "id")]
        public string Id { get; private set; }

        [DataMember(Name = "name")]
        public string Name { get; private set; }
    }
}
