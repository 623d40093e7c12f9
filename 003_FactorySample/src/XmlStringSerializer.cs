/*
 * Converts objects to and from XML text with XmlSerializer, using in-memory string readers and
 * writers. The generic deserializer forwards to the Type overload and casts its result.
 * Serializing a null instance throws, because its type is read first.
 */
using System;
using System.Xml;
using System.Xml.Serialization;
using System.IO;
using System.Text;

public static class XmlStringSerializer
{
	public static string XmlSerializeToString(this object objectInstance)
	{
		XmlSerializer serializer = new XmlSerializer(objectInstance.GetType());
		StringBuilder builder = new StringBuilder();

		using (TextWriter writer = new StringWriter(builder)) {
			serializer.Serialize(writer, objectInstance);
		}
		return builder.ToString();
	}

	public static T XmlDeserializeFromString<T>(string objectData)
	{
		return (T)XmlDeserializeFromString(objectData, typeof(T));
	}

	public static object XmlDeserializeFromString(string objectData, Type type)
	{
		var serializer = new XmlSerializer(type);
		object result;

		XmlReaderSettings settings = new XmlReaderSettings();
		// With no resolver set, external resources referenced by the input are not resolved.
		settings.XmlResolver = null;

		using (TextReader reader = new StringReader(objectData)) {
			using (XmlReader xmlReader = XmlReader.Create(reader, settings)) {
				result = serializer.Deserialize(xmlReader);
			}
		}

		return result;
    }
}
