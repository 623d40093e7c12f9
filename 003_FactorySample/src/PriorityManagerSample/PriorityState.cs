/*
 * Registers one priority state with the PriorityManager for the component's lifetime and lets
 * inspector flags drive it: each flag that is set is cleared and turned into one call to add the
 * state to a layer, take or leave focus, or lock or unlock it under a locker name.
 */
using UnityEngine;
using Landenor.Helpers;

namespace PriorityManagerSample {
	/// <summary>
	/// Priority State. Try to take focus depending on priority level.
	/// Useful for menu management
	/// </summary>
	public class PriorityState: MonoBehaviour {
		//
		// Public members
		//
		public Landenor.Helpers.PriorityManager.PriorityState priorityState;

		// Simulation
		public Landenor.Helpers.PriorityManager.PriorityState.Layer layerToAdd;
		public bool addToLayer = false;
		public bool tryTakeFocus = false;
		public bool leaveFocus = false;
		public bool @lock = false;
		public bool unlock = false;
		public string lockerName = string.Empty;

		//
		// MonoBehaviour functions
		//
		public void Awake() {
			PriorityManager.Instance.AddPriorityState(priorityState);
			// Replaces any inspector value with the GameObject name, so lock and unlock from this
			// component share that key unless it is edited later.
			lockerName = name;
		}

		public void OnDestroy() {
			if (PriorityManager.Instance != null) {
				PriorityManager.Instance.RemovePriorityState(priorityState);
			}
		}

		public void Update() {
			if (addToLayer) {
				addToLayer = false;
				priorityState.AddToLayer(layerToAdd);
			}
			if (tryTakeFocus) {
				tryTakeFocus = false;
				priorityState.TryTakeFocus();
			}
			if (leaveFocus) {
				leaveFocus = false;
				priorityState.LeaveFocus();
			}
			if (@lock) {
				@lock = false;
				priorityState.Lock(lockerName);
			}
			if (unlock) {
				unlock = false;
				priorityState.Unlock(lockerName);
			}
		}
	}
}
