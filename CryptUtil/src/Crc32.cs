/*
 * Computes a table-driven CRC-32 through the HashAlgorithm pipeline. The shared table is built
 * once, Initialize presets the register, each HashCore block folds bytes in, and HashFinal inverts
 * the register and returns it big-endian.
 */
using System;
using System.Security.Cryptography;

namespace CryptUtil
{
    /// <summary>
    /// Standard CRC-32 (polynomial 0xEDB88320), hash given as 4 bytes, most significant first.
    /// </summary>
    public class Crc32 : HashAlgorithm
    {
        private static readonly uint[] table = CreateTable();
        private uint crc;

        public Crc32()
        {
            HashSizeValue = 32;
            Initialize();
        }

        public override void Initialize()
        {
            crc = 0xFFFFFFFF;
        }

        protected override void HashCore(byte[] array, int ibStart, int cbSize)
        {
            // Each byte XORs into the register's low byte to pick a table entry, which is XORed
            // into the register shifted right by 8.
            for (int i = ibStart; i < ibStart + cbSize; i++)
                crc = (crc >> 8) ^ table[(crc ^ array[i]) & 0xFF];
        }

        protected override byte[] HashFinal()
        {
            // Inverting pairs with the 0xFFFFFFFF preset; a value of 0x12345678 is returned as
            // bytes 12 34 56 78.
            uint value = crc ^ 0xFFFFFFFF;
            return new byte[] { (byte)(value >> 24), (byte)(value >> 16), (byte)(value >> 8), (byte)value };
        }

        private static uint[] CreateTable()
        {
            uint[] result = new uint[256];
            for (uint i = 0; i < 256; i++)
            {
                uint entry = i;
                for (int j = 0; j < 8; j++)
                    entry = (entry & 1) != 0 ? (entry >> 1) ^ 0xEDB88320 : entry >> 1;
                result[i] = entry;
            }
            return result;
        }
    }
}
