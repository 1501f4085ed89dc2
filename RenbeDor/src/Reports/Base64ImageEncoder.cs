/*
 * Reads an image stream from its current position to its end and returns all of those bytes as one
 * Base64 string.
 */
using System;
using System.IO;

namespace RenbeDor.Reports
{
    static class Base64ImageEncoder
    {
        public static string Encode(Stream imageStream)
        {
            return Convert.ToBase64String(ReadFully(imageStream));
        }

        private static byte[] ReadFully(Stream input)
        {
            byte[] buffer = new byte[16 * 1024];
            using (MemoryStream ms = new MemoryStream())
            {
                int read;
                // Read returns 0 only at the end of the stream; shorter reads are copied exactly
                // as they come.
                while ((read = input.Read(buffer, 0, buffer.Length)) > 0)
                {
                    ms.Write(buffer, 0, read);
                }
                return ms.ToArray();
            }
        }
    }
}
