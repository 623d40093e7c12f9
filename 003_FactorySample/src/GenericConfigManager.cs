/*
 * Downloads an XML file through the WWW loader and deserializes it into datas of type TClass. Read
 * resolves xmlFilename against resourceLocation and starts the load. In the load callback it
 * either records the download error or turns the bytes into a string and runs XmlSerializer on it.
 * Any exception from parsing becomes the error text. Errors are logged and passed to
 * onReadComplete, which receives null on success.
 */
using System;
using System.IO;
using System.Xml;
using System.Xml.Serialization;

using UnityEngine;

using Landenor.Helpers;
using HelpersResources = Landenor.Helpers.Resources;

public class GenericConfigManager<TClass> : MonoBehaviour where TClass : class
{
	public string xmlFilename;
	
    protected string xmlFilenameAbsoluteUri
    {
        get
        {
            return Landenor.Helpers.Resources.GetWWWFileResourceLocation(this.xmlFilename, this.resourceLocation);
        }
    }	

    public void Read(OnReadComplete onReadComplete)
    {
        // An empty resolved location ends Read without calling onReadComplete, so a waiting caller
        // gets no answer.
        if (string.IsNullOrEmpty(this.xmlFilenameAbsoluteUri))
		{
			return;
		}

        // Stays null unless the download or the parse fails; the callback captures it.
        string error = null;

        WWWLoaderManager.Instance.Load(this.xmlFilenameAbsoluteUri,
                                       (wwwLoader) =>
                                           {
                                               if (wwwLoader.www.error != null)
                                               {
                                                   error = string.Format("Unable to download {0}\n{1}", this.xmlFilenameAbsoluteUri, wwwLoader.www.error);
                                               }
                                               else
                                               {
                                                   string xml = Landenor.Helpers.String.GetUTF8StringWithoutBOM(wwwLoader.www.bytes);

                                                   try
                                                   {
                                                       XmlSerializer deserializer = new XmlSerializer(typeof(TClass));
                                                       using (StringReader reader = new StringReader(xml))
                                                       {
                                                           XmlReader r = XmlReader.Create(reader);
                                                           // A failing parse skips this assignment, leaving the
                                                           // previous datas in place.
                                                           this.datas = (TClass)deserializer.Deserialize(r);
                                                           r.Close();
                                                       }
                                                   }
                                                   catch (Exception e)
                                                   {
                                                       error = string.Format("Exception caught while reading config file {0} !\n{1}", this.xmlFilenameAbsoluteUri, e);
                                                   }
                                               }

                                               if (!string.IsNullOrEmpty(error))
                                               {
                                                   Debug.LogError(error);
                                               }

                                               // Called on both success and failure, with error
                                               // null on success.
                                               if (onReadComplete != null)
                                               {
                                                   onReadComplete(error);
                                               }
                                           });
    }

    public TClass datas;

    public Landenor.Helpers.Resources.Location resourceLocation = Landenor.Helpers.Resources.Location.OutOfUnityPackage;

    public delegate void OnReadComplete(string error);
}
