using System.IO;
using System.Xml;
using System.Xml.Serialization;
using Newtonsoft.Json;

namespace Plugin.SailPlay.App.Extensions
{
    public static class StringExtensions
    {
        /// <summary>
        /// A JSON text of "null" yields null rather than an instance.
        /// </summary>
        public static T FromJson<T>(this string source) where T : class =>
            JsonConvert.DeserializeObject<T>(source);

        public static T FromXml<T>(this string value)
        {
            using TextReader reader = new StringReader(value);
            var serializer = new XmlSerializer(typeof(T));
            // A null resolver keeps external entities and DTD references from being fetched while
            // parsing.
            var xmlReaderSettings = new XmlReaderSettings { XmlResolver = null };
            using var xmlReader = XmlReader.Create(reader, xmlReaderSettings);
            return (T)serializer.Deserialize(xmlReader);
        }
    }
}
