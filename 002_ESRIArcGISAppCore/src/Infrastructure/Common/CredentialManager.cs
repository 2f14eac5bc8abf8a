/*
 * Stores one credential per key as a file under local application data, encrypted with DPAPI for
 * the current user. appType is used as entropy, so a read with a different appType fails and
 * returns null. Save and delete go through the same key-to-file mapping.
 */
using System;
using System.IO;
using System.Net;
using System.Security.Cryptography;
using System.Text;

namespace ESRI.ArcGIS.AppCore.Infrastructure.Common
{
    // Keeps credentials of the current user, one file per key, encrypted for that user; only the
    // application type that saved a credential can read it back.
    internal static class CredentialManager
    {
        private static string Folder
        {
            get { return Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "ESRI.ArcGIS.AppCore", "Credentials"); }
        }

        private static string FileOf(string key)
        {
            // The file name is the 40-character uppercase hex SHA-1 of the UTF-8 key. Any key
            // therefore gives a valid file name, and the same key always gives the same file.
            using (var sha = SHA1.Create())
                return Path.Combine(Folder, BitConverter.ToString(sha.ComputeHash(Encoding.UTF8.GetBytes(key))).Replace("-", ""));
        }

        public static NetworkCredential GetCredential(string key, string appType)
        {
            if (key == null || !File.Exists(FileOf(key)))
                return null;
            try
            {
                // A wrong appType, or data not protected for this user, throws
                // CryptographicException, which gives null. The text is split on NUL into user,
                // domain and password, and the constructor takes them in the order user, password,
                // domain.
                var parts = Encoding.UTF8.GetString(ProtectedData.Unprotect(File.ReadAllBytes(FileOf(key)), Entropy(appType), DataProtectionScope.CurrentUser)).Split('\0');
                return new NetworkCredential(parts[0], parts[2], parts[1]);
            }
            catch (CryptographicException)
            {
                return null;
            }
        }

        public static void SaveCredential(string key, NetworkCredential credential, string appType)
        {
            Directory.CreateDirectory(Folder);
            // NUL separates the fields, so a domain or password of null is written as an empty
            // field.
            var text = credential.UserName + "\0" + credential.Domain + "\0" + credential.Password;
            File.WriteAllBytes(FileOf(key), ProtectedData.Protect(Encoding.UTF8.GetBytes(text), Entropy(appType), DataProtectionScope.CurrentUser));
        }

        public static bool DeleteCredential(string key)
        {
            // Returns false when there is nothing to delete.
            if (key == null || !File.Exists(FileOf(key)))
                return false;
            File.Delete(FileOf(key));
            return true;
        }

        private static byte[] Entropy(string appType)
        {
            // Null and empty appType give the same entropy.
            return Encoding.UTF8.GetBytes(appType ?? "");
        }
    }
}
