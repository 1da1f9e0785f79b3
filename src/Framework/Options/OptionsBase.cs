using System;
using System.IO;
using System.Text;
using System.Xml;
using System.Xml.Serialization;

namespace LORREVEX.Framework.Options
{
	/// <summary>
	/// Base of the option classes that are stored as XML (XmlSerializer) in a file or a string.
	/// </summary>
	public class OptionsBase
	{
		/// <summary>
		/// Reads an object of the given type from an XML file.
		/// </summary>
		public static OptionsBase LoadFromFile(string fileName, Type type)
		{
			using (FileStream stream = File.OpenRead(fileName))
			using (XmlReader reader = XmlReader.Create(stream))
			{
				return (OptionsBase)new XmlSerializer(type).Deserialize(reader);
			}
		}

		/// <summary>
		/// Reads an object of the given type from an XML string, as written by SaveToString.
		/// </summary>
		public static OptionsBase LoadFromString(string content, Type type)
		{
			// An XmlReader keeps whitespace-only values (such as "\r"), which
			// XmlSerializer.Deserialize(TextReader) drops.
			using (XmlReader reader = XmlReader.Create(new StringReader(content)))
			{
				return (OptionsBase)new XmlSerializer(type).Deserialize(reader);
			}
		}

		/// <summary>
		/// Writes this object, as its actual type, to an XML file (UTF-8).
		/// </summary>
		public void SaveToFile(string fileName)
		{
			using (XmlWriter writer = XmlWriter.Create(fileName, GetWriterSettings(Encoding.UTF8)))
			{
				new XmlSerializer(GetType()).Serialize(writer, this);
			}
		}

		/// <summary>
		/// Returns this object, as its actual type, as an XML string.
		/// </summary>
		public string SaveToString()
		{
			StringWriter stringWriter = new StringWriter();
			using (XmlWriter writer = XmlWriter.Create(stringWriter, GetWriterSettings(Encoding.Unicode)))
			{
				new XmlSerializer(GetType()).Serialize(writer, this);
			}
			return stringWriter.ToString();
		}

		/// <summary>
		/// Line breaks in values (for example an end of string "\r") are written as character
		/// references, so they are read back unchanged.
		/// </summary>
		private static XmlWriterSettings GetWriterSettings(Encoding encoding)
		{
			return new XmlWriterSettings { Indent = true, Encoding = encoding, NewLineHandling = NewLineHandling.Entitize };
		}
	}
}
