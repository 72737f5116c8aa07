/*
 * Static helpers: one reads the machine's BIOS serial number through a WMI query, and a pair turns
 * strings into Base64 DES ciphertext and back. Encrypt and Decrypt build the key and IV the same
 * way, so text decrypts only with a password whose first eight characters match those used to
 * encrypt it.
 */
using System;
using System.IO;
using System.Security.Cryptography;
using System.Management;

namespace GlobalConfig
{
    public class EncryptHandler
    {
        /// <summary>
        /// Returns the serial of the last Win32_BIOS instance listed, or an empty string when none
        /// is listed or any exception occurs, including a null SerialNumber.
        /// </summary>
        public static string GetBIOSSerialNumber()
        {
            try
            {
                ManagementObjectSearcher mos;
                ManagementObjectCollection moc;
                mos = new ManagementObjectSearcher("Select * From Win32_BIOS");
                moc = mos.Get();
                string BIOSSerialNumber = "";
                foreach (ManagementObject mo in moc)
                {
                    BIOSSerialNumber = mo["SerialNumber"].ToString().Trim();
                }
                return BIOSSerialNumber;
            }
            catch
            {
                return "";
            }
        }

        public static string Encrypt(string password, string cleartext)
        {
            string iv = "LargeV";
            // The key is the first eight password characters, padded with '\0' when shorter; ASCII
            // encoding turns each non-ASCII character into '?' in the key bytes.
            var rgbKey = new char[8];
            if (password.Length > 8)
            {
                password = password.Remove(8);
            }
            password.CopyTo(0, rgbKey, 0, password.Length);
            // The six-character IV string is padded with two '\0' characters to DES's 8-byte block
            // size.
            var rgbIV = new char[8];
            if (iv.Length > 8)
            {
                iv = iv.Remove(8);
            }
            iv.CopyTo(0, rgbIV, 0, iv.Length);
            if (cleartext == null) return string.Empty;
            // DES with the default CBC mode and PKCS7 padding: a 5-character ASCII text becomes 5
            // UTF-8 bytes, one padded 8-byte block, then 12 Base64 characters.
            SymmetricAlgorithm symmetricAlgorithm = new DESCryptoServiceProvider();
            symmetricAlgorithm.Key = System.Text.Encoding.ASCII.GetBytes(rgbKey);
            symmetricAlgorithm.IV = System.Text.Encoding.ASCII.GetBytes(rgbIV);

            MemoryStream memoryStream = new MemoryStream();

            CryptoStream cryptoStream = new CryptoStream(memoryStream, symmetricAlgorithm.CreateEncryptor(), CryptoStreamMode.Write);
            StreamWriter streamWriter = new StreamWriter(cryptoStream);
            streamWriter.Write(cleartext);

            // Disposing the writer flushes it and closes the CryptoStream, which writes the final
            // padded block; reading memoryStream earlier would miss that block, and ToArray still
            // works on the closed stream.
            streamWriter.Dispose();
            cryptoStream.Dispose();

            var data = memoryStream.ToArray();
            memoryStream.Dispose();
            symmetricAlgorithm.Clear();
            return System.Convert.ToBase64String(data);
        }



        /// <summary>
        /// Uses the same key and IV as Encrypt. A null ciphertext gives an empty string, and any
        /// exception, such as invalid Base64 or a padding error from a wrong key, returns "0"
        /// instead of throwing.
        /// </summary>
        public static string Decrypt(string password, string ciphertext)
        {
            string iv = "LargeV";
            string result = string.Empty;
            try
            {
                var rgbKey = new char[8];
                if (password.Length > 8)
                {
                    password = password.Remove(8);
                }
                password.CopyTo(0, rgbKey, 0, password.Length);
                var rgbIV = new char[8];
                if (iv.Length > 8)
                {
                    iv = iv.Remove(8);
                }
                iv.CopyTo(0, rgbIV, 0, iv.Length);

                if (ciphertext == null)
                {
                    return result;
                }
                SymmetricAlgorithm symmetricAlgorithm = new DESCryptoServiceProvider();
                symmetricAlgorithm.Key = System.Text.Encoding.ASCII.GetBytes(rgbKey);
                symmetricAlgorithm.IV = System.Text.Encoding.ASCII.GetBytes(rgbIV);

                MemoryStream memoryStream = new MemoryStream(System.Convert.FromBase64String(ciphertext));
                CryptoStream cryptoStream = new CryptoStream(memoryStream, symmetricAlgorithm.CreateDecryptor(), CryptoStreamMode.Read);
                StreamReader streamReader = new StreamReader(cryptoStream);
                result = streamReader.ReadToEnd();


                streamReader.Dispose();
                cryptoStream.Dispose();
                memoryStream.Dispose();
                symmetricAlgorithm.Clear();

            }
            catch (Exception)
            {

                return "0";
            }
            return result;
        }

    }
}
