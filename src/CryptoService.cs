using System;
using System.Security.Cryptography;
using System.Text;

namespace FenmeTor
{
    /// <summary>
    /// Protects the passwords kept in the settings file with DPAPI for the current user, as
    /// Base64 text. Null or empty text gives an empty string both ways.
    /// </summary>
    internal static class CryptoService
    {
        public static string Crypt(string text)
        {
            if (string.IsNullOrEmpty(text))
                return string.Empty;
            byte[] data = ProtectedData.Protect(Encoding.UTF8.GetBytes(text), null,
                                                DataProtectionScope.CurrentUser);
            return Convert.ToBase64String(data);
        }

        public static string Decrypt(string text)
        {
            if (string.IsNullOrEmpty(text))
                return string.Empty;
            byte[] data = ProtectedData.Unprotect(Convert.FromBase64String(text), null,
                                                  DataProtectionScope.CurrentUser);
            return Encoding.UTF8.GetString(data);
        }
    }
}
