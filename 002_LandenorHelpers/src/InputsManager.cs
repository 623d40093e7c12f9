using UnityEngine;
using Landenor.Helpers;

namespace Landenor.Helpers
{
	/// <summary>
	/// Wrapper around InputsBinder
	///
	/// It adds :
	///     reading from a custom xml file
	///     call to InputsBinder.Update();
	///
	/// </summary>
	public class InputsManager : UnityGenericConfigManager<InputsBinder.Config>
	{
	    /// <summary>
	    /// Call this in your game engine update loop
	    /// </summary>
	    public void Update() {        InputsBinder.Update(); }
								
	    /// <summary>
	    /// Read the xml config file
	    /// This will override already defined application specific InputsBinder.Config file
	    ///
	    /// This does not need to be alled
	    /// </summary>
	    public void Read() {
		    // Read is not virtual, so this hides the base method. Calling Read through a
		    // UnityGenericConfigManager reference skips pushing datas into InputsBinder.
		    base.Read();
		    // Runs even when base.Read returned early, rebuilding the lookup from the current
		    // datas.
		    InputsBinder.config = datas;
		}
	}
}
