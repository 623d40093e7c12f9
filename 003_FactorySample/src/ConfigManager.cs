/*
 * Keeps application parameters in a string-keyed dictionary. The dictionary is loaded lazily from
 * an XML file the first time the indexer is used, and can be changed at runtime through the same
 * indexer. Read rebuilds the dictionary from the root's child elements. Values assigned later add
 * or overwrite entries, but a new Read discards them. The scene's instance is reached through
 * Instance.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using UnityEngine;
using Landenor.Helpers.DesignPatterns;

/// <summary>
/// The application parameters by key (RALVETOConstants): read from config.xml, then set at runtime.
/// An element of config.xml is a parameter: its text, an int if type="int", or a dictionary (one child element per key).
/// </summary>
public class ConfigManager : MonoBehaviour
{
    public string xmlFilename = "Assets/StreamingAssets/config.xml";
    public Landenor.Helpers.Resources.Location resourceLocation = Landenor.Helpers.Resources.Location.StreamingAssets;

    protected Dictionary<string, object> _parameters;

    public static ConfigManager Instance
    {
        get
        {
            return SingletonSceneGameObjectWithComponent<ConfigManager>.Instance;
        }
    }

    /// <summary>
    /// Getting an absent key gives null rather than throwing. Setting stores any object, so callers
    /// must cast to the type Read produced: string, int or Dictionary&lt;string, string&gt;.
    /// </summary>
    public object this[string key]
    {
        get
        {
            object value;
            return parameters.TryGetValue(key, out value) ? value : null;
        }
        set
        {
            parameters[key] = value;
        }
    }

    public object GetParameterOrDefaultValue(string key, object defaultValue)
    {
        return this[key] ?? defaultValue;
    }

    /// <summary>
    /// Calls Read only while nothing is loaded. Read creates the dictionary before it can fail, so
    /// a failed load leaves an empty dictionary and is not retried.
    /// </summary>
    protected Dictionary<string, object> parameters
    {
        get
        {
            if (_parameters == null)
            {
                Read();
            }
            return _parameters;
        }
    }

    public void Read()
    {
        _parameters = new Dictionary<string, object>();
        string pathname = Landenor.Helpers.Resources.GetPathnameResourceLocation(xmlFilename, resourceLocation);
        Debug.Log(string.Format("ConfigManager.Read() Reading {0} ...", pathname));
        try
        {
            foreach (XElement element in XDocument.Load(pathname).Root.Elements())
            {
                XAttribute type = element.Attribute("type");
                if (element.HasElements)
                {
                    // Child elements take precedence over type="int". Two children with the same
                    // name make ToDictionary throw, which ends the loop with only the earlier
                    // elements stored.
                    _parameters[element.Name.LocalName] = element.Elements().ToDictionary(e => e.Name.LocalName, e => e.Value);
                }
                else if (type != null && type.Value == "int")
                {
                    _parameters[element.Name.LocalName] = int.Parse(element.Value);
                }
                else
                {
                    _parameters[element.Name.LocalName] = element.Value;
                }
            }
        }
        catch (Exception e)
        {
            Debug.LogError(string.Format("ConfigManager.Read() Exception caught while reading config file {0} !\n{1}", pathname, e.Message));
        }
    }
}
