using System;
using System.IO;
using System.Security.Cryptography;
using System.Text;

namespace SolreVo
{
    public static class UtilDiversos
    {
        /// <summary>
        /// Encrypts a password for the current user into text that a registry value holds; "" stays "".
        /// </summary>
        public static string CryptOne(string senha)
        {
            if (string.IsNullOrEmpty(senha))
                return senha;
            return Convert.ToBase64String(ProtectedData.Protect(Encoding.UTF8.GetBytes(senha), null, DataProtectionScope.CurrentUser));
        }

        /// <summary>
        /// Gives back the password that CryptOne encrypted; "" stays "".
        /// </summary>
        public static string DecryptOne(string senhaCriptografada)
        {
            if (string.IsNullOrEmpty(senhaCriptografada))
                return senhaCriptografada;
            return Encoding.UTF8.GetString(ProtectedData.Unprotect(Convert.FromBase64String(senhaCriptografada), null, DataProtectionScope.CurrentUser));
        }

        /// <summary>
        /// The bytes of the file at fullPath, or null when it can't be read.
        /// </summary>
        public static byte[] ConvertFileToByte(string name, string fullPath)
        {
            try
            {
                return File.ReadAllBytes(fullPath);
            }
            catch (Exception e)
            {
                Console.WriteLine("UtilDiversos ConvertFileToByte Error: " + name + " - " + e.Message);
                ServiceGlobal.listaErrosServiceGlobal.Add("UtilDiversos ConvertFileToByte Error: " + name + " - " + e.Message);
                return null;
            }
        }
    }
}
