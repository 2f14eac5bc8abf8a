using System;
using System.Collections.Generic;
using System.Linq;
using System.Security.Cryptography.X509Certificates;
using System.Windows;
using System.Windows.Interop;

namespace ESRI.ArcGIS.AppCore.Infrastructure.Common
{
    internal static partial class Util
    {
        // Dates in portal and service json are milliseconds since this moment.
        public static readonly DateTime Epoch = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);

        // A property of the export attribute (MEF metadata) on the part's class; value stays as it is when none has it.
        public static void GetMetadataProperty<T>(object part, string name, ref T value)
        {
            foreach (var attribute in part.GetType().GetCustomAttributes(typeof(System.ComponentModel.Composition.ExportAttribute), true))
            {
                var property = attribute.GetType().GetProperty(name);
                if (property != null)
                {
                    value = (T)property.GetValue(attribute, null);
                    return;
                }
            }
        }

        // Options are given as /name or /name:value.
        public static bool HasCommandLineOption(string name)
        {
            return FindCommandLineOption(name) != null;
        }

        // The value of /name:value; empty for /name; null when the option is not given.
        public static string GetCommandLineOption(string name)
        {
            return GetCommandLineOption(name, Environment.GetCommandLineArgs().Skip(1));
        }

        internal static string GetCommandLineOption(string name, IEnumerable<string> args)
        {
            var option = FindCommandLineOption(name, args);
            if (option == null)
                return null;
            return option.Length == name.Length + 1 ? "" : option.Substring(name.Length + 2);
        }

        private static string FindCommandLineOption(string name)
        {
            return FindCommandLineOption(name, Environment.GetCommandLineArgs().Skip(1));
        }

        private static string FindCommandLineOption(string name, IEnumerable<string> args)
        {
            return args.FirstOrDefault(a =>
                a.Length > name.Length && a[0] == '/' && string.Compare(a, 1, name, 0, name.Length, StringComparison.OrdinalIgnoreCase) == 0
                && (a.Length == name.Length + 1 || a[name.Length + 1] == ':'));
        }

        // A type by assembly-qualified or full name, also from assemblies loaded from a folder.
        public static Type FindType(string typeName)
        {
            var type = Type.GetType(typeName);
            if (type != null)
                return type;
            var fullName = typeName.Split(',')[0].Trim();
            return AppDomain.CurrentDomain.GetAssemblies().Select(a => a.GetType(fullName)).FirstOrDefault(t => t != null);
        }

        // Lets the user pick a client authentication certificate of the current user for a server;
        // null when there is none or the user cancels.
        public static X509Certificate SelectClientAuthenticationCertificate(string url, Window owner = null)
        {
            var store = new X509Store(StoreName.My, StoreLocation.CurrentUser);
            store.Open(OpenFlags.ReadOnly | OpenFlags.OpenExistingOnly);
            try
            {
                var certificates = store.Certificates.Find(X509FindType.FindByTimeValid, DateTime.Now, false)
                    .Find(X509FindType.FindByApplicationPolicy, "1.3.6.1.5.5.7.3.2", false);
                if (certificates.Count == 0)
                    return null;
                var hwnd = owner == null ? IntPtr.Zero : new WindowInteropHelper(owner).Handle;
                var chosen = X509Certificate2UI.SelectFromCollection(certificates, url, null, X509SelectionFlag.SingleSelection, hwnd);
                return chosen.Count == 0 ? null : chosen[0];
            }
            finally
            {
                store.Close();
            }
        }
    }
}
