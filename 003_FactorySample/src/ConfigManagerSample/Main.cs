/*
 * Sets up the trace window and an extra ConfigManager.log trace file, reads the XML configuration
 * through the ConfigManager singleton, then builds the scene from it. After a successful read,
 * ConfigLoaded subscribes to applied changes of the observed current language and instantiates one
 * planet prefab per configured planet, handing each its Config.Planet entry. When a language
 * change is applied, the handler logs the welcome string in the new language and writes the
 * configuration back to the XML file.
 */
using System;
using Landenor.Helpers;
using Landenor.Helpers.DesignPatterns;
using UnityEngine;

namespace ConfigManagerSample
{
	public class Main: MonoBehaviour
	{
		public GameObject planetPrefab = null;

		public static Main Instance
		{
			get
			{
				return SingletonSceneGameObjectWithComponent<Main>.Instance;
			}
		}

		#region Unity Callbacks
		public void Awake()
		{
			TracesManager.Instance.windowRelativeRect = new Rect(0.01f, 0.5f, 0.98f, 0.49f);
			
			// Adds a second Trace output with the second file
			string filename = System.IO.Path.Combine(System.IO.Path.GetDirectoryName(Application.dataPath), "ConfigManager.log");
			Trace.AddTraceFile(filename);
			Trace.Log("Main.Awake() XML configuration file R/W");
			Trace.Log("Select me (Main GameObject) into the inspector to change current language and write change to the XML file.");
			
			ConfigManager configManager =  ConfigManager.Instance;

			try
			{
				// Any exception thrown by the read is caught below and logged together with the
				// XML file name.
				configManager.Read();
			}
			catch(Exception e)
			{
				Trace.Error(string.Format("Main.Awake() Exception caught while loading config file {0} !\n{1}", configManager.xmlFilename, e));
				// Kills the app because it cannot continue without valid XML configuration file...
				Application.Quit();
				// Returning keeps ConfigLoaded from running on unread data, because
				// Application.Quit does not end this method.
				return;
			}
			
			ConfigLoaded();
		}
		#endregion
		
		#region XML configuration file R/W management
		protected void ConfigLoaded()
		{
			ConfigManager configManager =  ConfigManager.Instance;
			Config config = configManager.datas;
			
			config.currentLanguageObserved.OnAppliedChange += CurrentLanguageObservedOnAppliedChange;
			
			foreach(Config.Planet planet in config.planets)
			{
				GameObject planetObject = (GameObject)Instantiate(planetPrefab);
				planetObject.GetComponent<Planet>().planet = planet;
			}
		}
		
		protected void CurrentLanguageObservedOnAppliedChange(object sender, ObserverSubject<Config.LocalizedString.Language>.ChangeEventArgs e)
		{
			ConfigManager configManager =  ConfigManager.Instance;
			Config config = configManager.datas;
		
			// Both the "welcome" name and the current language must exist in the dictionaries, or
			// the lookup throws.
			Trace.Log(config.localizedStringsByName["welcome"].stringsByLanguage[config.currentLanguage]);

			// Updates config
			configManager.Write();
		}
		#endregion
	}
}
