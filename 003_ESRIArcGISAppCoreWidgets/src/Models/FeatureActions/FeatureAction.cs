/*
 * Abstract base for actions attached to features. Each instance gets a new GUID string as its Id
 * when constructed, and derived classes set Type.
 */
using System;
using System.Runtime.Serialization;
using ESRI.ArcGIS.AppCore.Infrastructure.Framework;

namespace ESRI.ArcGIS.AppCore.Widgets.Models.FeatureActions
{
    /// <summary>
    /// The KnownType list names the eleven derived actions a data-contract serializer may meet
    /// where a FeatureAction is declared, such as in widget action lists. A derived type left out
    /// of it cannot be written or read through such a member.
    /// </summary>
    [DataContract]
    [KnownType(typeof(ZoomToAction))]
    [KnownType(typeof(PanToAction))]
    [KnownType(typeof(ShowPopupAction))]
    [KnownType(typeof(CustomAction))]
    [KnownType(typeof(HighlightAction))]
    [KnownType(typeof(SelectAction))]
    [KnownType(typeof(AddinAction))]
    [KnownType(typeof(SendToChatAction))]
    [KnownType(typeof(FollowAction))]
    [KnownType(typeof(DirectionsFromAction))]
    [KnownType(typeof(DirectionsToAction))]
    internal abstract class FeatureAction : Observable
    {
        protected FeatureAction()
        {
            // Data-contract deserialization skips constructors, so an action read back keeps its
            // stored Id instead of getting a new one.
            Id = Guid.NewGuid().ToString();
        }

        [DataMember(Name = "type")]
        public FeatureActionType Type { get; protected set; }

        [DataMember(Name = "id")]
        public string Id { get; set; }
    }
}
