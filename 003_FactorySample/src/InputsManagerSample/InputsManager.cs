/*
 * Gives the sample a static Instance accessor for its subclass of the Landenor inputs manager,
 * resolved through a scene singleton helper.
 */
using UnityEngine;
using Landenor.Helpers;
using Landenor.Helpers.DesignPatterns;

namespace InputsManagerSample {
	/// <summary>
	/// Inputs manager.
	/// </summary>
	public class InputsManager: Landenor.Helpers.InputsManager {

		//
		// Properties
		//
		static public InputsManager Instance {
			get {
				return SingletonSceneGameObjectWithComponent<InputsManager>.Instance;
			}
		}
	}
}
