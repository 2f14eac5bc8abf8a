/*
 * The read-only members are fixed settings; PortalUrl and PortalHistory have setters, so sign-in
 * can write them back.
 */
using System.Collections.Generic;
using ESRI.ArcGIS.AppCore.Infrastructure;

namespace ESRI.ArcGIS.AppCore.SignIn
{
    // The program's settings that sign-in reads and keeps.
    public interface ISignInAppSettings
    {
        PortalAuthentication AuthenticationType { get; }
        bool AllowPortalSelection { get; }
        string PortalUrl { get; set; }
        /// <summary>
        /// As a List, the history can also be changed in place without the setter.
        /// </summary>
        List<string> PortalHistory { get; set; }
        string HelpUrl { get; }
        string LoginHelpUrl { get; }
        string AppId { get; }
        string TrialUrl { get; }
        string TrialUserName { get; }
        string TrialPassword { get; }
    }
}
