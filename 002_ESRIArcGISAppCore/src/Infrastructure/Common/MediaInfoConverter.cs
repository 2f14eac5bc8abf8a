/*
 * Converts a popup media entry between MediaInfo and its web map dictionary. Read takes the title,
 * caption, type and the attachment field from the nested value. Write puts them back, together
 * with the link from GetHyperLink.
 */
using System;
using System.Collections.Generic;
using ESRI.ArcGIS.Client.WebMap;

namespace ESRI.ArcGIS.AppCore.Infrastructure.Common
{
    // A popup's media entry in web map form: title, caption, type, and a value holding the
    // attachment field and link (the runtime's media item takes no link from outside).
    internal class MediaInfoConverter : JsonTypeConverter
    {
        public override bool CanConvert(Type type)
        {
            return type == typeof(MediaInfo);
        }

        public override object Read(object json, Type type, JsonSerializer serializer)
        {
            var media = json as IDictionary<string, object>;
            // A json value that is not an object reads as null. A missing or non-object value
            // gives an empty map, so AttachmentField ends up null.
            if (media == null)
                return null;
            object value;
            media.TryGetValue("value", out value);
            var values = value as IDictionary<string, object> ?? new Dictionary<string, object>();
            return new MediaInfo
            {
                Item = new MediaItem
                {
                    Title = Text(media, "title"),
                    Caption = Text(media, "caption"),
                    DisplayType = Text(media, "type"),
                    AttachmentField = Text(values, "attachmentField")
                }
            };
        }

        public override object Write(object value, JsonSerializer serializer)
        {
            // A MediaInfo without an Item is written with an empty MediaItem, so the keys are
            // still present, with null values.
            var item = ((MediaInfo)value).Item ?? new MediaItem();
            return new Dictionary<string, object>
            {
                { "title", item.Title },
                { "caption", item.Caption },
                { "type", item.DisplayType },
                { "value", new Dictionary<string, object> { { "attachmentField", item.AttachmentField }, { "linkURL", item.GetHyperLink() } } }
            };
        }

        private static string Text(IDictionary<string, object> values, string name)
        {
            object text;
            // A value that is present but is not text also gives null.
            return values.TryGetValue(name, out text) ? text as string : null;
        }
    }
}
