/*
 * Shared entity types: Result returned by the business-layer writes, Setting for the settings row,
 * and PublicVariable holding session state and the connection string that Db opens. It also has a
 * file reader and the AES helper for the stored connection string.
 */
using System;
using System.IO;
using System.Security.Cryptography;
using System.Text;
using EntityLayer.Definitions;

namespace EntityLayer
{
    /// <summary>Outcome of a write: ok stays false unless the save succeeds; message is shown to the user.</summary>
    public class Result
    {
        /// <summary>
        /// Defaults to false, so a Result built without setting it reads as failed.
        /// </summary>
        public bool ok { get; set; }
        public string message { get; set; }
    }

    public class Setting
    {
        public string companyName { get; set; }
        public bool isCustumParogramDate { get; set; }
        public string customProgramDate { get; set; }
        public int ManagerJobId { get; set; }
        public int PreprationJobId { get; set; }
    }

    /// <summary>The session of the logged-in user and the connection of the business layer.</summary>
    public static class PublicVariable
    {
        public static string companyName;
        /// <summary>
        /// Set once when the class is first used, so a session that crosses midnight keeps the
        /// earlier date; BUserLog uses it for exit times.
        /// </summary>
        public static string ToDayDate = Divert.getDateNow();
        public static int gUserJobId;
        public static int setUser;
        public static int gUserId;
        public static int gPersonelId;
        public static userType gType;
        public static string gUserFirstName;
        public static string gUserFamily;
        public static EUserAccess gUserAccess = new EUserAccess();
        /// <summary>
        /// Null until assigned, and every Db call opens connections with it.
        /// </summary>
        public static string mainConnectionString;
    }

    public class VolumeList
    {
        public int id { get; set; }
        public string name { get; set; }
    }

    public class Fileing
    {
        /// <summary>
        /// The whole file is read into memory.
        /// </summary>
        public byte[] imageToStream(string path) => File.ReadAllBytes(path);
    }

    /// <summary>Encrypts the stored connection string: AES with the program's key, written as Base64 text.</summary>
    public static class CryptionAlgorithm
    {
        /// <summary>
        /// A SHA-256 hash gives 32 bytes, so the key is AES-256.
        /// </summary>
        private static readonly byte[] key = SHA256.Create().ComputeHash(Encoding.UTF8.GetBytes("FenlaTra.velvevioConnection"));

        public static string EncryptTextUsingUTF8(string text)
        {
            using (Aes aes = Aes.Create())
            {
                aes.Key = key;
                // A new random IV is made on each call, so the same text encrypts differently each
                // time.
                aes.GenerateIV();
                byte[] plain = Encoding.UTF8.GetBytes(text);
                byte[] cipher = aes.CreateEncryptor().TransformFinalBlock(plain, 0, plain.Length);
                // The IV goes first and the cipher follows. With the default CBC and PKCS7, a
                // 20-byte text gives 32 cipher bytes, 48 in all and 64 Base64 characters.
                byte[] all = new byte[aes.IV.Length + cipher.Length];
                aes.IV.CopyTo(all, 0);
                cipher.CopyTo(all, aes.IV.Length);
                return Convert.ToBase64String(all);
            }
        }

        public static string DecryptTextUsingUTF8(string text)
        {
            byte[] all = Convert.FromBase64String(text);
            using (Aes aes = Aes.Create())
            {
                aes.Key = key;
                // The first 16 bytes, one AES block, are read back as the IV that encryption
                // stored; the rest is the cipher.
                byte[] iv = new byte[16];
                Array.Copy(all, iv, 16);
                aes.IV = iv;
                return Encoding.UTF8.GetString(aes.CreateDecryptor().TransformFinalBlock(all, 16, all.Length - 16));
            }
        }
    }
}
