using System;
using System.Security.Cryptography;
using System.Text;

namespace RenbeDor.Extensions
{
    /// <summary>
    /// Name-based UUIDs (RFC 4122 version 5, SHA-1). The IDs are stored in deployed databases, so
    /// the algorithm must stay bit-exact.
    /// </summary>
    public static class GuidUtility
    {
        /// <summary>
        /// The RFC 4122 namespace for URLs.
        /// </summary>
        public static readonly Guid UrlNamespace = new Guid("6ba7b811-9dad-11d1-80b4-00c04fd430c8");

        public static Guid Create(Guid namespaceId, string name)
        {
            var nameBytes = Encoding.UTF8.GetBytes(name);

            // RFC 4122 works in network byte order; Guid.ToByteArray is little-endian in its first
            // three fields.
            var namespaceBytes = namespaceId.ToByteArray();
            _swapByteOrder(namespaceBytes);

            byte[] hash;
            using (var algorithm = SHA1.Create())
            {
                algorithm.TransformBlock(namespaceBytes, 0, namespaceBytes.Length, null, 0);
                algorithm.TransformFinalBlock(nameBytes, 0, nameBytes.Length);
                hash = algorithm.Hash;
            }

            var newGuid = new byte[16];
            Array.Copy(hash, 0, newGuid, 0, 16);
            // Version 5 in the high nibble of time_hi_and_version, variant 10xx in clock_seq_hi.
            newGuid[6] = (byte)((newGuid[6] & 0x0F) | (5 << 4));
            newGuid[8] = (byte)((newGuid[8] & 0x3F) | 0x80);

            _swapByteOrder(newGuid);
            return new Guid(newGuid);
        }

        private static void _swapByteOrder(byte[] guid)
        {
            _swapBytes(guid, 0, 3);
            _swapBytes(guid, 1, 2);
            _swapBytes(guid, 4, 5);
            _swapBytes(guid, 6, 7);
        }

        private static void _swapBytes(byte[] guid, int left, int right)
        {
            var temp = guid[left];
            guid[left] = guid[right];
            guid[right] = temp;
        }
    }
}
