/*
 * A Dictionary that XmlSerializer can read and write. Each entry is an item element holding key
 * and value elements, whose contents are written by separate XmlSerializers for TKey and TValue.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;
using System.Xml;
using System.Xml.Schema;
using System.Xml.Serialization;

[XmlRoot("Dictionary")]
[System.Serializable]
public class XmlSerializableDictionary<TKey, TValue> : Dictionary<TKey, TValue>,
    IXmlSerializable
{
	public XmlSerializableDictionary()
	{

	}

	/// <summary>
	/// Used by binary deserialization, which the base Dictionary performs.
	/// </summary>
	protected XmlSerializableDictionary(SerializationInfo info, StreamingContext ctx)
	    : base(info, ctx)
	{
	}

	public XmlSchema GetSchema()
	{
		return null;
	}

	public void ReadXml(XmlReader reader)
	{
		var keySerializer = new XmlSerializer(typeof(TKey));
		var valueSerializer = new XmlSerializer(typeof(TValue));

		// For an empty wrapper element such as <Dictionary/>, the Read call consumes it and
		// nothing else is read.
		bool wasEmpty = reader.IsEmptyElement;
		reader.Read();

		if (wasEmpty)
			return;

		// Loops until the wrapper's end tag; a duplicate key makes Add throw.
		while (reader.NodeType != XmlNodeType.EndElement)
		{
			reader.ReadStartElement("item");

			reader.ReadStartElement("key");
			var key = (TKey)keySerializer.Deserialize(reader);
			reader.ReadEndElement();

			reader.ReadStartElement("value");
			var value = (TValue)valueSerializer.Deserialize(reader);
			reader.ReadEndElement();

			this.Add(key, value);

			reader.ReadEndElement();
			// Skips whitespace so the loop test sees the next item or the closing tag.
			reader.MoveToContent();
		}
		// Consumes the wrapper's end tag, leaving the reader past the element as the caller
		// expects.
		reader.ReadEndElement();
	}

	public void WriteXml(XmlWriter writer)
	{
		var keySerializer = new XmlSerializer(typeof(TKey));
		var valueSerializer = new XmlSerializer(typeof(TValue));

		// No wrapper is written here; XmlSerializer writes the enclosing element around this
		// output.
		foreach (var key in this.Keys)
		{
			writer.WriteStartElement("item");

			writer.WriteStartElement("key");
			keySerializer.Serialize(writer, key);
			writer.WriteEndElement();

			writer.WriteStartElement("value");
			var value = this[key];
			valueSerializer.Serialize(writer, value);
			writer.WriteEndElement();

			writer.WriteEndElement();
		}
	}
}
