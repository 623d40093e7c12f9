/*
 * Unity component that loads and saves one object of type TClass as XML with XmlSerializer, at a
 * path built from xmlFilename and resourceLocation. Read replaces datas with the deserialized
 * object, and Write serializes the current datas as tab-indented UTF-8.
 */
using UnityEngine;
using System.Xml;
using System.Xml.Serialization;

namespace Landenor.Helpers
{
	public class UnityGenericConfigManager <TClass> : MonoBehaviour where TClass : class
	{
		public Resources.Location resourceLocation = Resources.Location.OutOfUnityPackage;
		public string xmlFilename;
		
		public TClass datas;
		

		protected string xmlFilenameFullPath 
		{ 
			get 
			{
				return Resources.GetPathnameResourceLocation(xmlFilename, resourceLocation); 
			} 
		}
		

		public void Read() 
		{ 
			// An empty resolved path makes Read do nothing and leaves datas as it was.
			if(string.IsNullOrEmpty(xmlFilenameFullPath))
	            return;

			Trace.Log(string.Format("GenericConfigManager.Read() Reading {0} ...", xmlFilenameFullPath));
			XmlSerializer s = new XmlSerializer( typeof(TClass) );
			
			XmlReaderSettings st = new XmlReaderSettings();
			XmlReader reader = XmlReader.Create(xmlFilenameFullPath, st);
			try
			{
				datas = (TClass)s.Deserialize( reader );
			}
			finally
			{
				// The reader is closed even when deserialization throws, and the exception still
				// reaches the caller.
				reader.Close();
			}
		}
	

		public void Write() 
		{	
			if(string.IsNullOrEmpty(xmlFilenameFullPath))
	            return;

			Trace.Log(string.Format("GenericConfigManager.Write() Writing {0} ...", xmlFilenameFullPath));
			XmlSerializer s = new XmlSerializer( typeof(TClass) );
			
			XmlWriterSettings st = new XmlWriterSettings();
			st.Encoding = System.Text.Encoding.UTF8;
			st.Indent = true;
			st.IndentChars = "\t";
			XmlWriter writer = XmlWriter.Create(xmlFilenameFullPath, st);
			try
			{
				s.Serialize(writer, datas);
			}
			finally
			{
				writer.Close();
			}
		}
	}
}
