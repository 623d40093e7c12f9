using Landenor.Helpers;
using UnityEngine;

namespace ConfigManagerSample
{
	public class Planet: MonoBehaviour
	{
		protected Config.Planet _planet = null;

		public Config.Planet planet
		{ 
			get
			{
				return _planet;
			}

			// Applies position and color at once, so a null value throws here. Instantiate has
			// already run Awake, so the color lands on this planet's own material copy.
			set
			{
				_planet = value;
				// Updates itself based on config
				transform.localPosition = _planet.localPosition;
				renderer.material.color = _planet.color;
			}
		}

		#region Unity Callbacks
		/// <summary>
		/// Gives each planet its own material, so recoloring one leaves the others and the prefab
		/// unchanged.
		/// </summary>
		public void Awake()
		{
			// Creates a new instance of material to be modified
			renderer.material = (Material)Instantiate(renderer.material);
		}

		// Display planet's name with current language
		public void OnGUI()
		{
			// Nothing special to do when in editor mode...
			if(_planet == null)
			{
				// Also covers the gap before Main assigns the planet.
				return;
			}
			
			Config config = ConfigManager.Instance.datas;
			
			// Screen position of the planet
			Vector3 screenPos = Camera.main.WorldToScreenPoint(transform.position);
			
			// Draw the planet's name
			GUI.Label(new Rect(screenPos.x, Screen.height - screenPos.y, 100, 20), 
				string.Format("{0} {1}", config.localizedStringsByName["planet"].stringsByLanguage[config.currentLanguage], _planet.name));
		}
		#endregion
	}
}
