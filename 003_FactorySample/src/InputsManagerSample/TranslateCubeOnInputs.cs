using UnityEngine;
using Landenor.Helpers;

namespace InputsManagerSample {
	/// <summary>
	/// Translate cube on inputs.
	/// </summary>
	public class TranslateCubeOnInputs: MonoBehaviour {
		//
		// MonoBehaviour functions
		//
		public void Update () {
			// Z stays zero, so inputs move the cube only in its local X/Y plane.
			transform.Translate(InputsBinder.GetAxis("Horizontal"), InputsBinder.GetAxis("Vertical"), 0.0f);
		}
	}
}
