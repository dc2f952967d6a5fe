using System;
using System.Security.Cryptography;
using System.Text;
using CryptUtil;
using Xunit;

namespace FrontEnd.Tests.CryptUtilTests
{
    public class CryptTests
    {
        [Fact]
        public void EncryptedStringRoundTripsOnlyWithItsKey()
        {
            string secret = NovaCryptUtil.EncryptString("InstallGuid=1234", NovaCryptUtil.STRING_ENCRYPTION_PASSWORD);
            Assert.Equal("InstallGuid=1234", NovaCryptUtil.DecryptString(secret, NovaCryptUtil.STRING_ENCRYPTION_PASSWORD));

            string wrong;
            try { wrong = NovaCryptUtil.DecryptString(secret, NovaCryptUtil.FILE_ENCRYPTION_PASSWORD); }
            catch (CryptographicException) { wrong = null; }
            Assert.NotEqual("InstallGuid=1234", wrong);
        }

        [Fact]
        public void Crc32OfTheCheckStringIsCBF43926()
        {
            byte[] hash = new Crc32().ComputeHash(Encoding.ASCII.GetBytes("123456789"));
            Assert.Equal("CBF43926", BitConverter.ToString(hash).Replace("-", ""));
        }
    }
}
