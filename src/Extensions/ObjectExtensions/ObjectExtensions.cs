using System;
using GisCore.Utils;

namespace GisCore.Extensions.ObjectExtensions
{
    /// <summary>
    /// XML serialization extensions; each one hands on to <see cref="ObjectUtils"/>.
    /// </summary>
    public static class ObjectExtensions
    {
        /// <summary>
        /// Serializes the object to an XML string.
        /// </summary>
        /// <typeparam name="T">The type.</typeparam>
        /// <param name="xmlObject">The XML object.</param>
        /// <returns>XML data.</returns>
        public static string SeralizeObjectToXML<T>(this T xmlObject)
        {
            return ObjectUtils.SeralizeObjectToXML<T>(xmlObject);
        }

        /// <summary>
        /// Deserializes the XML string to an object of type T.
        /// </summary>
        /// <typeparam name="T">The type.</typeparam>
        /// <param name="xmlData">The XML data.</param>
        /// <returns>Deserialized object.</returns>
        public static T DeserializeXML<T>(this string xmlData) where T : new()
        {
            return ObjectUtils.DeserializeXML<T>(xmlData);
        }

        /// <summary>
        /// Deserializes the XML string to an object of the type.
        /// </summary>
        /// <param name="type">The type.</param>
        /// <param name="xmlData">The XML data.</param>
        /// <returns>Deserialized object.</returns>
        public static object DeserializeXML(this Type type, string xmlData)
        {
            return ObjectUtils.DeserializeXML(type, xmlData);
        }

        /// <summary>
        /// Clones the object (full copy) by XML serialization.
        /// </summary>
        /// <typeparam name="T">The type.</typeparam>
        /// <param name="objClone">Source object.</param>
        /// <returns>Cloned object.</returns>
        public static T XmlDeepClone<T>(this T objClone) where T : new()
        {
            return ObjectUtils.CloneByXmlSerialization(objClone);
        }
    }
}
