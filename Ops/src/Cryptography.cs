/*
 * Hashing helpers and a hand-written reader for an embedded RSA public key, built on BouncyCastle
 * digest classes. The hash helpers differ in input encoding and output form: GetHash uses MD5 over
 * UTF-16 text or raw bytes and returns Base64, SHA1Hash returns lowercase hex of UTF-8 text, and
 * Sha256Hash returns uppercase hex. A stored value must therefore be checked with the same method
 * that produced it. ComputeHashString and VerifyHash form a pair: the first appends the salt after
 * the SHA-1 digest in its Base64 output, and the second splits that salt back out and recomputes.
 * DecodeRSAPublicKey walks the DER bytes of the embedded key and returns null as soon as a header
 * doesn't match.
 */
using System;
using System.Diagnostics;
using System.Linq;
using System.Text;
using System.Security.Cryptography;
using ServiceClient;
using System.IO;
using Org.BouncyCastle.Crypto.Parameters;
using Org.BouncyCastle.Crypto.Digests;
using Org.BouncyCastle.Crypto.Engines;

namespace Ops
{
    public class Cryptography
    {
        /// <summary>
        /// Hashes the UTF-16LE bytes of the text with MD5; the 16-byte digest always becomes 24
        /// Base64 characters ending in "==". Any exception, such as a null input, yields an empty
        /// string instead.
        /// </summary>
        public static String GetHash(String inputString)
        {
            String hash_value = String.Empty;

            try
            {
                MD5Digest MD5 = new MD5Digest();
                byte[] byteArr = System.Text.Encoding.Unicode.GetBytes(inputString);
                MD5.BlockUpdate(byteArr, 0, byteArr.Length);
                byte[] arr = new byte[MD5.GetDigestSize()];
                MD5.DoFinal(arr, 0);

                hash_value = Convert.ToBase64String(arr);
            }
            catch (Exception ex)
            {
                string exception = ex.Message;
            }

            return hash_value;
        }

        /// <summary>
        /// Same MD5-to-Base64 result over raw bytes, but a failure such as a null array is written
        /// to the log before the empty string is returned.
        /// </summary>
        public static String GetHash(byte[] inputArray)
        {
            String hash_value = String.Empty;

            try
            {
                MD5Digest MD5 = new MD5Digest();
                MD5.BlockUpdate(inputArray, 0, inputArray.Length);
                byte[] arr = new byte[MD5.GetDigestSize()];
                MD5.DoFinal(arr, 0);

                hash_value = Convert.ToBase64String(arr);
            }
            catch (Exception ex)
            {
                // Creates the shared UtilOps.LogMonitor here if no one has yet, and starts the
                // background STA log check when the monitor reports that it is not installed.
                if (UtilOps.LogMonitor == null)
                {
                    UtilOps.LogMonitor = new LogRegistryMonitor();

                    if (!UtilOps.LogMonitor.Installed)
                    {
                        System.Threading.Thread logCheckTread = new System.Threading.Thread(UtilOps.CheckLog);
                        logCheckTread.SetApartmentState(System.Threading.ApartmentState.STA);
                        logCheckTread.IsBackground = true;
                        logCheckTread.Start();
                    }
                }

                // Logs at ERROR level with this source file's name and line taken from a
                // StackFrame.
                Utils.WriteLog(UtilOps.LogMonitor.LogModules, UtilOps.LogMonitor.ModuleID, UtilOps.LogMonitor.IsEnabled,
                            Utils.LogClient, Path.GetFileName(new StackFrame(true).GetFileName()),
                                                            new StackFrame(true).GetFileLineNumber(),
                                                            "ERROR", "GetHash: error generating hash for product id - " + ex.Message);
            }

            return hash_value;
        }

        /// <summary>
        /// Returns 40 lowercase hex characters of the SHA-1 digest of the UTF-8 text; unlike
        /// GetHash, a null input throws to the caller.
        /// </summary>
        public static string SHA1Hash(string input)
        {
            byte[] hash = null;

            Sha1Digest Sha1 = new Sha1Digest();            

            byte[] byteArr = System.Text.Encoding.UTF8.GetBytes(input); 
            Sha1.BlockUpdate(byteArr, 0, byteArr.Length);
            hash = new byte[Sha1.GetDigestSize()];
            Sha1.DoFinal(hash, 0);
          
            // Return the hexadecimal string.
            StringBuilder sb = new StringBuilder();
            for (int i = 0; i < hash.Length; i++)
            {
                sb.Append(hash[i].ToString("x2"));
            }

            return sb.ToString();
        }

        /// <summary>
        /// Returns 64 uppercase hex characters, so its output differs in letter case from SHA1Hash
        /// for the same kind of digest.
        /// </summary>
        public static string Sha256Hash(byte[] text)
        {
            Sha256Digest Sha256 = new Sha256Digest();            
            
            byte[] outputArray = new byte[Sha256.GetDigestSize()];
            Sha256.BlockUpdate(text, 0, text.Length);
            Sha256.DoFinal(outputArray, 0);
           
            StringBuilder sb = new StringBuilder();
            for (int i = 0; i < outputArray.Length; i++)
            {
                sb.Append(outputArray[i].ToString("X2"));
            }

            return sb.ToString();
        }

        /// <summary>
        /// Parses the embedded key by hand and returns null at the first header that isn't one of
        /// the expected forms.
        /// </summary>
        public static RsaKeyParameters DecodeRSAPublicKey()
        {
            // Base64 text of the key, decoded to bytes before parsing.
            string licensePublicKey = "MIIBIjANBgkqhkiG9w0YQDBLOTCWFM5AKPFCBsCCLDEG5+iEGFoyjI23jvienck3o38DqudC16Uxh1s9I2J9Blm1ySLk3KiBGwqv18yrfCDaqlg+37SGj5CH5CHeh/URKk2QmAuC3KzzFvqo5D7irfIH+ioScoQjsRi/I6NIkkgXrx0cV674+mpS69NQY/9+RYFqV4P0gAPhKfZeDJdOrSs3tBTvALV+lBO2sokHOY3EslyfEnpeakZBm8vGs6HksXGmJXvBwNEUJqUfke3WeLqmro0Ji5rGzSf0BULZTNdnSlx877aCINRQzJ2VirRc6dhvog/9hnQA5EpRbZE/YXkU3t49LKr/BBpmFaWQXIj3atgZdzRsMQ2agQmyVVB7PALJHAKE";
            // Replaced by the ReadBytes result below, so its initial contents are never read.
            byte[] currentByteArray = new byte[15];
            Int32 littleBinaryLength = 0;

            // Reference bytes; the 15 bytes that follow the outer header must match them exactly,
            // or parsing stops.
            byte[] versionOid = new byte[] {
                    0x30,  0x0d, 0x06, 0x09, 0x2a, 0x86, 0x48, 0x86,
                    0xf7, 0x0d, 0x01, 0x01, 0x01, 0x05, 0x00 
                };
            
            byte[] keyArray = Convert.FromBase64String(licensePublicKey);
            UInt16 byteCount = 0;

            MemoryStream mem = new MemoryStream(keyArray);
            BinaryReader binr = new BinaryReader(mem);

            try
            {
                //SEQUENCE/LENGTH/INTEGER/BYTE#
                byteCount = binr.ReadUInt16();
                // ReadUInt16 is little-endian, so 0x8130 matches the stream bytes 0x30 0x81; the
                // two branches skip a one-byte or a two-byte length that follows.
                if (byteCount == 0x8130) { binr.ReadByte(); }
                else if (byteCount == 0x8230) { binr.ReadInt16(); }
                else { return null; }
                
                currentByteArray = binr.ReadBytes(15);

                if (!CompareBytearrays(currentByteArray, versionOid))
                {
                    return null;
                }
     
                //BIT STRING/LENGTH/NULLBYTE/INTEGER/BYTE#
                byteCount = binr.ReadUInt16();
                // Same pattern for the bit-string header; its length is skipped, not checked.
                if (byteCount == 0x8103) { binr.ReadByte(); }
                else if (byteCount == 0x8203) { binr.ReadInt16(); }
                else { return null; }

                // The next byte must be zero before the inner sequence can start.
                if (binr.ReadByte() != 0x00)
                    return null;


                //SEQUENCE/LENGTH/INTEGER/BYTE#
                byteCount = binr.ReadUInt16();
                if (byteCount == 0x8130) { binr.ReadByte(); }
                else if (byteCount == 0x8230) { binr.ReadInt16(); }
                else { return null; }


                //INTEGER/LENGTH/BYTE#
                byteCount = binr.ReadUInt16();
                littleBinaryLength = 0;

                // 0x8102 means the modulus length fits in one byte; 0x8202 means it takes two.
                if (byteCount == 0x8102)
                {
                    littleBinaryLength = (int)binr.ReadByte();
                }
                else if (byteCount == 0x8202)
                {
                    byte ls = binr.ReadByte();
                    byte ms = binr.ReadByte();
                    // The first byte read is the high byte: reading 0x01 then 0x00 gives ms=0x00
                    // and ls=0x01, and BitConverter (little-endian) turns {0x00,0x01,0,0} into
                    // 256.
                    littleBinaryLength = BitConverter.ToInt32(new byte[] { ms, ls, 0x00, 0x00 }, 0);
                }
                else return null;

                //remove high byte
                if (binr.PeekChar() == 0x00)
                {
                    binr.ReadByte();
                    // A leading zero is dropped and the count reduced to match, so ReadBytes takes
                    // just the magnitude bytes.
                    littleBinaryLength--;
                }
                byte[] modulusArray = binr.ReadBytes(littleBinaryLength);

                // The exponent must start with the 0x02 integer tag.
                if (binr.ReadByte() != 0x02)
                    return null;

                // The exponent length is read as a single byte, so this reader handles exponents
                // of at most 255 bytes.
                int encodedIntLength = (int)binr.ReadByte();

                byte[] exponentArray = binr.ReadBytes(encodedIntLength);

                // false marks a public key; the sign argument 1 makes both byte arrays read as
                // unsigned big-endian numbers.
                return new RsaKeyParameters(false, new Org.BouncyCastle.Math.BigInteger(1, modulusArray), new Org.BouncyCastle.Math.BigInteger(1, exponentArray));

            }
            finally { binr.Close(); }
        }

        /// <summary>
        /// Compares length first and then byte by byte; a null argument throws rather than
        /// returning false.
        /// </summary>
        private static bool CompareBytearrays(byte[] a, byte[] b)
        {
            if (a.Length != b.Length)
                return false;

            int i=0;
            foreach (byte c in a) 
            { 
                if(c != b[i])
                {
                    return false;
                }
                i++;
            }
            
            return true;
        }

        /// <summary>
        /// Output layout is Base64(SHA1(UTF-16LE text + salt) + salt); for example, a 4-byte salt
        /// gives 20 + 4 = 24 bytes, which is 32 Base64 characters.
        /// </summary>
        public static string ComputeHashString(string inputString, byte[] saltBytes)
        {
            byte[] plainText = System.Text.Encoding.Unicode.GetBytes(inputString);
            // Text bytes first, then the salt; VerifyHash depends on this order to reproduce the
            // same digest.
            byte[] plainTextWithSaltBytes = new byte[plainText.Length + saltBytes.Length];

            for (int i = 0; i < plainText.Length; i++)
            {
                plainTextWithSaltBytes[i] = plainText[i];
            }

            for (int i = 0; i < saltBytes.Length; i++)
            {
                plainTextWithSaltBytes[plainText.Length + i] = saltBytes[i];
            }

            Sha1Digest sha1 = new Sha1Digest();
            sha1.BlockUpdate(plainTextWithSaltBytes, 0, plainTextWithSaltBytes.Length);
            byte[] hashBytes = new byte[sha1.GetDigestSize()];
            sha1.DoFinal(hashBytes, 0);

            // The salt is kept after the 20-byte digest so that VerifyHash can recover it without
            // storing it separately.
            byte[] hashWithSaltBytes = new byte[hashBytes.Length + saltBytes.Length];

            for (int i = 0; i < hashBytes.Length; i++)
            {
                hashWithSaltBytes[i] = hashBytes[i];
            }

            for (int i = 0; i < saltBytes.Length; i++)
            {
                hashWithSaltBytes[hashBytes.Length + i] = saltBytes[i];
            }

            string hashValue = Convert.ToBase64String(hashWithSaltBytes);

            return hashValue;
        }

        public static bool VerifyHash(string inputText, string hashValue)
        {
            byte[] hashWithSaltBytes = Convert.FromBase64String(hashValue);
            // The SHA-1 digest size: 160 bits is 20 bytes, which is how many bytes at the front
            // are digest rather than salt.
            int hashSizeInBits = 160;

            int hashSizeInBytes = hashSizeInBits / 8;

            // Input too short to hold a digest fails here, while exactly 20 bytes means an empty
            // salt.
            if (hashWithSaltBytes.Length < hashSizeInBytes)
                return false;

            // Everything after the first 20 bytes is taken as the salt.
            byte[] saltBytes = new byte[hashWithSaltBytes.Length - hashSizeInBytes];

            for (int i = 0; i < saltBytes.Length; i++)
                saltBytes[i] = hashWithSaltBytes[hashSizeInBytes + i];

            string expectedHashString = Cryptography.ComputeHashString(inputText, saltBytes);

            // Recomputes with the recovered salt and compares the whole Base64 strings, digest and
            // salt together.
            return (hashValue == expectedHashString);
        }
    }
}
