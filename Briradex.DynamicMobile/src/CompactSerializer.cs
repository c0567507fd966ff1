/*
 * Serializes objects with one shared CompactFormatter.Formatter and reverses the process, either
 * through a caller's stream or through a Base64 string. Each Serialize and Deserialize call is
 * bracketed by ExecutionLog.StartLog and EndLog under the same label.
 */
using System;
using System.Globalization;
using System.IO;

namespace Briradex.DynamicMobile
{
    public static class CompactSerializer
    {
        static CompactFormatter.Formatter MyCompFormatter = new CompactFormatter.Formatter();

        /// <summary>
        /// Writes into a fresh MemoryStream and Base64-encodes all of its bytes. A null value makes
        /// Serialize throw ArgumentNullException.
        /// </summary>
        public static string SerializeObject(object value)
        {
            string data = "";
            using (MemoryStream mem = new MemoryStream())
            {
                Serialize(mem, value);
                mem.Position = 0;
                data = Convert.ToBase64String(mem.ToArray());
            }
            return data;
        }

        public static void Serialize(Stream stream, object value)
        {
            if (value == null)
                throw new ArgumentNullException("value");

            if (stream == null)
                throw new ArgumentNullException("stream");

            // The label includes the runtime type. EndLog receives the stream length after
            // writing, so the stream must support Length.
            string functionName = "CompactSerializeObject:" + value.GetType().ToString() + "\n";
            ExecutionLog.StartLog(functionName);
            MyCompFormatter.Serialize(stream, value);
            ExecutionLog.EndLog(functionName, stream.Length.ToString(CultureInfo.InvariantCulture));
        }

        public static object Deserialize(Stream stream)
        {
            object value;
            // The type is unknown until after reading, so the label carries Environment.TickCount
            // instead, and EndLog records the resulting type.
            string functionName = "CompactDeserializeObject No. " + Environment.TickCount.ToString(CultureInfo.InvariantCulture) + "\n";
            ExecutionLog.StartLog(functionName);
            value = MyCompFormatter.Deserialize(stream);
            ExecutionLog.EndLog(functionName, value.GetType().ToString());
            return value;
        }

        public static object DeserializeObject(string serializedObject)
        {
            object serializeData = null;
            // Invalid Base64 throws FormatException before any logging starts.
            byte[] data = Convert.FromBase64String(serializedObject);
            using (MemoryStream mem = new MemoryStream(data))
            {
                serializeData = Deserialize(mem);
            }
            return serializeData;
        }
    }
}
