using System;
using UnityEngine;
using System.Xml;
using System.Xml.Serialization;
using System.IO;

namespace Match3Engine
{
	public sealed class LevelLoaderXML
	{
		private string _filename;
		private Stream _inputStream;

		public LevelLoaderXML(string filename)
		{
			if(filename == null)
			{
				throw new ArgumentNullException("filename");
			}

			_filename     = filename;
			_inputStream  = null;
		}

		public LevelLoaderXML(Stream stream)
		{
			if(stream == null)
			{
				throw new ArgumentNullException("stream");
			}

			_filename     = null;
			_inputStream  = stream;
		}

		/// <summary>
		/// A filename-based loader opens its file on each call and closes it afterwards; a
		/// stream-based loader closes the caller's stream, also when the data does not parse.
		/// </summary>
		public T Load<T>()
		{
			XmlSerializer ser = new XmlSerializer(typeof(T));

			if(_filename != null)
			{
				_inputStream = new FileStream(_filename, FileMode.Open, FileAccess.Read);
			}

			XmlReaderSettings settings = new XmlReaderSettings();
			// DTDs are skipped and no resolver is set, so external entities and referenced files
			// are never fetched while parsing.
			settings.DtdProcessing = DtdProcessing.Ignore;
			settings.XmlResolver = null;
			settings.CloseInput = true;

			T data;
			using (XmlReader reader = XmlReader.Create(_inputStream, settings))
			{
				data = (T)ser.Deserialize(reader);
			}
			_inputStream.Close();

			return data;
		}
	}
}
