// Stand-in for CompactFormatter.Formatter (the compact serializer of the .NET Compact Framework
// era): hands on to the framework's BinaryFormatter, so the objects must be [Serializable].
using System.IO;
using System.Runtime.Serialization.Formatters.Binary;

namespace CompactFormatter
{
    public class Formatter
    {
        private readonly BinaryFormatter _Formatter = new BinaryFormatter();

        public void Serialize(Stream stream, object graph)
        {
            _Formatter.Serialize(stream, graph);
        }

        public object Deserialize(Stream stream)
        {
            return _Formatter.Deserialize(stream);
        }
    }
}
