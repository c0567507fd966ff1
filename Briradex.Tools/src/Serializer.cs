using System;
using System.IO;
using System.Runtime.Serialization.Formatters.Binary;
using System.Security.Cryptography;

namespace Briradex.Tools
{
    /// <summary>
    /// Binary serialization of [Serializable] objects to streams and files, with a hash of the
    /// serialized bytes, so that an object and the file it was saved to give the same hash.
    /// </summary>
    public static class Serializer
    {
        /// <summary>
        /// Returns a memory stream holding the serialized object, positioned at its start.
        /// </summary>
        public static Stream SerializeObject(object value)
        {
            if (value == null) throw new ArgumentNullException("value");

            MemoryStream stream = new MemoryStream();
            new BinaryFormatter().Serialize(stream, value);
            stream.Position = 0;
            return stream;
        }

        /// <summary>
        /// MD5 of the whole stream as upper-case hex, read from its start whatever its position;
        /// the stream is left at its end.
        /// </summary>
        public static string CalculateHash(Stream stream)
        {
            if (stream == null) throw new ArgumentNullException("stream");

            stream.Position = 0;
            using (MD5 md5 = MD5.Create())
            {
                return General.ToHexString(md5.ComputeHash(stream));
            }
        }

        /// <summary>
        /// Reads one object from the stream's current position.
        /// </summary>
        public static object DeserializeObject(Stream stream)
        {
            if (stream == null) throw new ArgumentNullException("stream");

            return new BinaryFormatter().Deserialize(stream);
        }

        /// <summary>
        /// Writes the serialized object to the file, replacing it if it exists.
        /// </summary>
        public static void SaveObjectToFile(string fileName, object value)
        {
            using (Stream stream = SerializeObject(value))
            using (FileStream file = new FileStream(fileName, FileMode.Create, FileAccess.Write))
            {
                stream.CopyTo(file);
            }
        }
    }
}
