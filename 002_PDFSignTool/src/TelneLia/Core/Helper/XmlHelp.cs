/*
 * Converts between objects and XML text with XmlSerializer: XmlDeserialize reads a whole string
 * into the given type, and ToString writes an object as indented XML in a chosen encoding.
 */
using System.Text;
using System.Xml;
using System.Xml.Serialization;

namespace TelneLia.Core.Helper
{
    public static class XmlHelp
    {
        public static T XmlDeserialize<T>(string xml)
        {
            using var reader = new StringReader(xml);
            return (T)new XmlSerializer(typeof(T)).Deserialize(reader)!;
        }

        /// <summary>The object as XML text, declared in the given encoding.</summary>
        public static string ToString(object obj, Type type, Encoding encoding)
        {
            using var stream = new MemoryStream();
            using (var writer = XmlWriter.Create(stream, new XmlWriterSettings { Encoding = encoding, Indent = true }))
            {
                new XmlSerializer(type).Serialize(writer, obj);
            }
            // The writer's using block has already ended, and disposing it flushes the XML into
            // the stream, so rewinding here reads the complete text back, decoded with the
            // encoding the declaration names.
            stream.Position = 0;
            using var reader = new StreamReader(stream, encoding);
            return reader.ReadToEnd();
        }
    }
}
