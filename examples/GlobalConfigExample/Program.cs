/*
 * Prints each backup setting held by the ConfigManager instance. Then it encrypts the second
 * argument with the first as password, decrypts that ciphertext with the same password to show the
 * round trip, and prints the BIOS serial.
 */
using System;

namespace GlobalConfig
{
    // A client program: shows the backup settings, encrypts a text and shows the BIOS serial.
    public class Program
    {
        public static void Main(string[] args)
        {
            // Exactly two arguments are needed, the password first and the text second; any other
            // count prints the usage line and exits.
            if (args.Length != 2)
            {
                Console.WriteLine("usage: GlobalConfigExample.exe PASSWORD TEXT");
                return;
            }

            ConfigManager config = ConfigManager.GetInstance();
            Console.WriteLine("AutoBackUp: " + config.AutoBackUp);
            Console.WriteLine("Frequency: " + config.Frequency);
            Console.WriteLine("BackUpTime: " + config.BackUpTime);
            Console.WriteLine("DeleteLocal: " + config.DeleteLocal);
            Console.WriteLine("ShutDown: " + config.ShutDown);
            Console.WriteLine("SmartVPath: " + config.SmartVPath);
            Console.WriteLine("V1orV2: " + config.V1orV2);
            Console.WriteLine("CurrentUpdateID: " + config.CurrentUpdateID);

            string ciphertext = EncryptHandler.Encrypt(args[0], args[1]);
            Console.WriteLine("Encrypted: " + ciphertext);
            Console.WriteLine("Decrypted: " + EncryptHandler.Decrypt(args[0], ciphertext));
            Console.WriteLine("BIOS serial: " + EncryptHandler.GetBIOSSerialNumber());
        }
    }
}
