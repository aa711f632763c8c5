/*
 * Serializes any object to a string, either as JSON through Newtonsoft.Json with fixed settings or
 * as XML through XmlSerializer for the static type argument.
 */
using Newtonsoft.Json;
using System.IO;
using System.Xml.Serialization;

namespace Plugin.SailPlay.App.Extensions
{
    /// <summary>
    /// Методы расширения для Object.
    /// </summary>
    public static class ObjectExtensions
    {
        /// <summary>
        /// Сериализует объект JSON.
        /// </summary>
        /// <param name="source">Цель расширения.</param>
        /// <param name="formatting">Формат вывода.</param>
        /// <returns><see cref="string"/></returns>
        public static string ToJson(this object source, Formatting formatting = Formatting.Indented)
        {
            // Null members are written out, and objects met again along a reference loop are
            // skipped instead of failing the serialization.
            var settings = new JsonSerializerSettings()
            {
                Formatting = formatting,
                NullValueHandling = NullValueHandling.Include,
                ReferenceLoopHandling = ReferenceLoopHandling.Ignore,
                PreserveReferencesHandling = PreserveReferencesHandling.None,
                ObjectCreationHandling = ObjectCreationHandling.Replace
            };

            if (source != null)
            {
                return JsonConvert.SerializeObject(source, settings);
            }

            // A null source yields an empty string, not the JSON literal null.
            return string.Empty;
        }

        /// <summary>
        /// Сериализует объект XML.
        /// </summary>
        /// <param name="source">Цель расширения.</param>
        /// <returns><see cref="string"/></returns>
        public static string ToXml<T>(this T source) where T : class
        {
            // The serializer is built from T, the static type argument, not from source.GetType().
            var serializer = new XmlSerializer(typeof(T));

            using (var writer = new StringWriter())
            {
                serializer.Serialize(writer, source);

                // StringWriter reports UTF-16 as its encoding, so the XML declaration that is
                // produced names utf-16.
                return writer.ToString();
            }
        }
    }
}
