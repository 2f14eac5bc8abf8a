/*
 * Shows the Windows credential prompt through credui.dll and waits for it synchronously. It
 * unpacks the returned buffer into a user name, a domain and a SecureString password, then wraps
 * the result in a completed Task. The state of the save checkbox is stored on the shared instance,
 * where RememberMe reads it until Close resets it.
 */
using System;
using System.Linq;
using System.Runtime.InteropServices;
using System.Security;
using System.Text;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Interop;

namespace ESRI.ArcGIS.AppCore.Infrastructure.Common
{
    // The system's user name and password prompt, with its "remember me" box.
    internal class CredentialsUI
    {
        /// <summary>
        /// Username never carries a "DOMAIN\" prefix; that part moves into Domain.
        /// </summary>
        internal class Result
        {
            public string Username { get; set; }
            public string Domain { get; set; }
            public SecureString SecurePassword { get; set; }
        }

        private const int CREDUIWIN_GENERIC = 0x1;
        private const int CREDUIWIN_CHECKBOX = 0x2;

        /// <summary>
        /// The field order must match the native CREDUI_INFO, because the struct is passed by
        /// reference to the prompt.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
        private struct CREDUI_INFO
        {
            public int cbSize;
            public IntPtr hwndParent;
            public string pszMessageText;
            public string pszCaptionText;
            public IntPtr hbmBanner;
        }

        [DllImport("credui.dll", CharSet = CharSet.Unicode)]
        private static extern int CredUIPromptForWindowsCredentials(ref CREDUI_INFO info, int authError, ref uint package, IntPtr inBuffer, uint inSize,
            out IntPtr outBuffer, out uint outSize, ref bool save, int flags);

        [DllImport("credui.dll", CharSet = CharSet.Unicode)]
        private static extern bool CredUnPackAuthenticationBuffer(int flags, IntPtr buffer, uint size, StringBuilder user, ref int userLength,
            StringBuilder domain, ref int domainLength, StringBuilder password, ref int passwordLength);

        [DllImport("ole32.dll")]
        private static extern void CoTaskMemFree(IntPtr buffer);

        /// <summary>
        /// One shared instance, so the checkbox answer survives from one prompt until Close.
        /// </summary>
        private static readonly CredentialsUI _instance = new CredentialsUI();
        private bool _rememberMe;

        public static CredentialsUI Instance { get { return _instance; } }

        public bool RememberMe()
        {
            return _rememberMe;
        }

        // Ends a prompt: its "remember me" answer is not kept for the next one.
        public static void Close()
        {
            _instance._rememberMe = false;
        }

        // The user's entry, or null when the prompt is cancelled.
        public static Task<Result> GetCredentialsDialog()
        {
            // The prompt is parented to the application's active window, or has no parent when
            // there is none.
            var owner = Application.Current == null ? null : Application.Current.Windows.OfType<Window>().FirstOrDefault(w => w.IsActive);
            var info = new CREDUI_INFO { pszCaptionText = Portal.ClientAppType, hwndParent = owner == null ? IntPtr.Zero : new WindowInteropHelper(owner).Handle };
            // Set after the other fields are initialized; the native call checks the size it is
            // given.
            info.cbSize = Marshal.SizeOf(info);
            uint package = 0;
            IntPtr buffer;
            uint size;
            bool save = false;
            // Any nonzero result, such as a cancel, gives null.
            if (CredUIPromptForWindowsCredentials(ref info, 0, ref package, IntPtr.Zero, 0, out buffer, out size, ref save, CREDUIWIN_GENERIC | CREDUIWIN_CHECKBOX) != 0)
                return Task.FromResult<Result>(null);
            try
            {
                // Each buffer holds 256 characters. A longer value makes the unpack fail, which
                // gives null.
                int userLength = 256, domainLength = 256, passwordLength = 256;
                var user = new StringBuilder(userLength);
                var domain = new StringBuilder(domainLength);
                var password = new StringBuilder(passwordLength);
                if (!CredUnPackAuthenticationBuffer(0, buffer, size, user, ref userLength, domain, ref domainLength, password, ref passwordLength))
                    return Task.FromResult<Result>(null);
                // Recorded only after a successful unpack, so a cancelled prompt leaves the
                // earlier answer in place.
                _instance._rememberMe = save;
                var name = user.ToString();
                var slash = name.IndexOf('\\');
                return Task.FromResult(new Result
                {
                    Username = slash < 0 ? name : name.Substring(slash + 1),
                    Domain = slash < 0 ? domain.ToString() : name.Substring(0, slash),
                    SecurePassword = password.ToString().ConvertToSecureString()
                });
            }
            finally
            {
                // Frees the prompt's buffer whether the unpack succeeded or failed.
                CoTaskMemFree(buffer);
            }
        }
    }
}
