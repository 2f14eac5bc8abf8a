/*
 * Callbacks a WebControl page drives: posted JSON messages with their origin, diagnostics,
 * credential challenges answered asynchronously, and certificate errors answered with a bool.
 */
using System.Threading.Tasks;
using ESRI.ArcGIS.AppCore.Infrastructure.Enums;
using ESRI.ArcGIS.Client;

namespace ESRI.ArcGIS.AppCore.Controls
{
    // Answers what the page in a WebControl sends and asks for.
    public interface IScriptHandler
    {
        string DisplayName { get; }
        void OnMessageReceived(string jsonMessage, string origin);
        void OnDiagnosticMessageReceived(string source, string message, int lineNo);
        Task<IdentityManager.Credential> OnCredentialChallenge(string url, IdentityManager.AuthenticationType authenticationType);
        bool OnCertifiateValidationError(string url, CertificateError error);
    }
}
