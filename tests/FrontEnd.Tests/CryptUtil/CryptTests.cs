/*
 * Checks that Crc32 gives the standard CRC-32 check value CBF43926 for the ASCII string
 * "123456789", with the hash bytes in most-significant-first order.
 */
using System;
using System.Text;
using CryptUtil;
using Xunit;

namespace FrontEnd.Tests.CryptUtilTests
{
    public class CryptTests
    {
        [Fact]
        public void Crc32OfTheCheckStringIsCBF43926()
        {
            byte[] hash = new Crc32().ComputeHash(Encoding.ASCII.GetBytes("123456789"));
            Assert.Equal("CBF43926", BitConverter.ToString(hash).Replace("-", ""));
        }
    }
}
