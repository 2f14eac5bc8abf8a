using System;

namespace ESRI.ArcGIS.AppCore.Infrastructure
{
    /// <summary>
    /// Strong type of the parameters for the SignedOut event
    /// </summary>
    public class SignedOutEventArgs : EventArgs
    {
        /// <summary>
        /// The reason the sign out occurred
        /// </summary>
        public SignOutReason Reason { get; private set; }

        /// <summary>
        /// Construct the event parameter.
        /// </summary>
        /// <param name="reason">reason the signout occurred</param>
        public SignedOutEventArgs(SignOutReason reason)
        {
            // Set only here, so the reason stays fixed for every handler of one event.
            Reason = reason;
        }
    }
}
