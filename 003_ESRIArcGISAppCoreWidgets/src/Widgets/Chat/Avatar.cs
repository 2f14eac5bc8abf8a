/*
 * Links a contact's address to the hash that names its cached avatar image.
 */
using System.Runtime.Serialization;

namespace ESRI.ArcGIS.AppCore.Widgets.Widgets.Chat
{
    using System.Runtime.Serialization;

      internal class Avatar
      {
            [DataMember]
            public string Contact { get; set; }

            [DataMember]
            public string Hash { get; set; }
      }
}
