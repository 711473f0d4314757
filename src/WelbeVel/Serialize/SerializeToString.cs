using System.IO;
using System.Xml.Serialization;

namespace WelbeVel.Serialize
{
    /// <summary>
    /// Objects to and from XML text, for saving them in player prefs.
    /// </summary>
    public static class SerializeToString
    {
        public static string XmlSerializeToString(this object objectInstance)
        {
            XmlSerializer serializer = new XmlSerializer(objectInstance.GetType());
            using (StringWriter writer = new StringWriter())
            {
                serializer.Serialize(writer, objectInstance);
                return writer.ToString();
            }
        }

        /// <summary>
        /// The object in the text, or the type's default (null) for empty or unreadable text.
        /// </summary>
        public static T XmlDeserializeFromString<T>(this string objectData)
        {
            if (string.IsNullOrEmpty(objectData))
                return default(T);

            try
            {
                XmlSerializer serializer = new XmlSerializer(typeof(T));
                using (StringReader reader = new StringReader(objectData))
                {
                    return (T)serializer.Deserialize(reader);
                }
            }
            catch (System.InvalidOperationException)
            {
                return default(T);
            }
        }
    }
}
