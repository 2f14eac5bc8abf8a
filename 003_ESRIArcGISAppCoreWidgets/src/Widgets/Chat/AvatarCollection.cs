/*
 * Holds the avatar index list so the whole index serializes as one object.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace ESRI.ArcGIS.AppCore.Widgets.Widgets.Chat
{
    using System.Runtime.Serialization;
    using System.Collections.Generic;

      internal class AvatarCollection
      {
            [DataMember]
            public List<Avatar> Avatars { get; set; }
      }
}
