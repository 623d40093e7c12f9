/*
 * Specializes the generic config manager for Config, reached through the scene singleton helper.
 */
using Landenor.Helpers;
using Landenor.Helpers.DesignPatterns;

namespace ConfigManagerSample
{
	public class ConfigManager: UnityGenericConfigManager<Config>
	{
		public static ConfigManager Instance
		{
			get
			{
				return SingletonSceneGameObjectWithComponent<ConfigManager>.Instance;
			}
		}
	}
}
