/*
 * Data contract for a server credential, carrying server, token, expiry, SSL flag and user id
 * under the lowercase serialized names set on each DataMember.
 */
using System.Runtime.Serialization;

namespace ESRI.ArcGIS.AppCore.Widgets.Addins
{
    [DataContract]
    public class CredentialInfo
    {
        public CredentialInfo() { }

        [DataMember(Name = "server")]
        public string Server { get; set; }

        [DataMember(Name = "token")]
        public string Token { get; set; }

        [DataMember(Name = "expires")]
        public long Expires { get; set; }

        [DataMember(Name = "ssl")]
        public bool SSL { get; set; }

        [DataMember(Name = "userId")]
        public string UserId { get; set; }
    }
}
