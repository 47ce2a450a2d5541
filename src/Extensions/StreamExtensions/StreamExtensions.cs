using System.IO;
using System.Text;

namespace GisCore.Extensions.StreamExtensions
{
    /// <summary>
    /// Stream and file extensions.
    /// </summary>
    public static class StreamExtensions
    {
        /// <summary>
        /// Reads the stream to its end.
        /// </summary>
        /// <param name="stream">Source stream.</param>
        /// <returns>All bytes of the stream.</returns>
        public static byte[] ReadFully(this Stream stream)
        {
            using (MemoryStream ms = new MemoryStream())
            {
                stream.CopyTo(ms);
                return ms.ToArray();
            }
        }

        /// <summary>
        /// Writes the data into the file, encoded with <see cref="Encoding.Default"/>.
        /// </summary>
        /// <param name="data">Data to write.</param>
        /// <param name="fileName">File name.</param>
        public static void WriteToFile(this string data, string fileName)
        {
            File.WriteAllBytes(fileName, Encoding.Default.GetBytes(data));
        }
    }
}
