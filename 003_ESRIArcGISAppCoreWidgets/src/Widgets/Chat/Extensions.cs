/*
 * Wraps the callback-based IQ send in a Task: GetVcard sends a vCard get request to the given Jid
 * and completes the task from the reply.
 */
using System;
using System.Threading.Tasks;
using Matrix;
using Matrix.Xmpp.Client;
using Matrix.Xmpp.Vcard;

namespace ESRI.ArcGIS.AppCore.Widgets.Widgets.Chat
{
    internal static class Extensions
    {
        public static Task<Vcard> GetVcard(this XmppClient xmppClient, Jid jid)
        {
            var tcs = new TaskCompletionSource<Vcard>();

            var vcardIq = new VcardIq
            {
                To = jid,
                Type = Matrix.Xmpp.IqType.get
            };

            xmppClient.IqFilter.SendIq(vcardIq, (o,e) =>
            {              
                // The task's result is null when the reply's query is not a Vcard.
                var vcard = e.Iq.Query as Vcard;
                tcs.TrySetResult(vcard);
            });
            
            return tcs.Task;
        }
    }
}
