/*
 * Checks four things about EncryptHandler: a round trip through Encrypt and Decrypt, that only the
 * first eight password characters matter, that Decrypt gives "0" for input that is not Base64, and
 * that the BIOS serial is empty where WMI gives none.
 */
using Xunit;

namespace GlobalConfig
{
    public class EncryptHandlerTests
    {
        /// <summary>
        /// Chinese characters are mixed with ASCII so that the round trip covers characters outside
        /// ASCII.
        /// </summary>
        private const string Text = "备份 backup 2026";

        [Fact]
        public void DecryptGivesTheEncryptedTextBack()
        {
            string ciphertext = EncryptHandler.Encrypt("secret", Text);
            Assert.NotEqual(Text, ciphertext);
            Assert.Equal(Text, EncryptHandler.Decrypt("secret", ciphertext));
        }

        [Fact]
        public void OnlyTheFirstEightCharactersOfThePasswordCount()
        {
            string ciphertext = EncryptHandler.Encrypt("12345678abc", Text);
            Assert.Equal(EncryptHandler.Encrypt("12345678xyz", Text), ciphertext);
            Assert.Equal(Text, EncryptHandler.Decrypt("12345678", ciphertext));
        }

        [Fact]
        public void DecryptGivesZeroForTextThatIsNotBase64()
        {
            Assert.Equal("0", EncryptHandler.Decrypt("secret", "not base64!"));
        }

        [Fact]
        public void GetBIOSSerialNumberGivesEmptyWhereWmiCannotAnswer()
        {
            Assert.Equal("", EncryptHandler.GetBIOSSerialNumber());
        }
    }
}
