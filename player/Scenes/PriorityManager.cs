/*
 * Recreates the PriorityManager sample: traces and a tracing PriorityManager, then three inactive
 * sample objects. Menu and Notification sit on the Gui layer at priorities 5 and 10, and Controls
 * on the Control layer at 5. Each is given its state and the Interaction layer before being
 * activated.
 */
using Landenor.Helpers;
using UnityEngine;
using Layer = Landenor.Helpers.PriorityManager.PriorityState.Layer;

namespace Player.Scenes
{
	public static class PriorityManagerScene
	{
		public static void Build()
		{
			new GameObject( "TracesManager" ).AddComponent<TracesManager>();
			new GameObject( "PriorityManager" ).AddComponent<PriorityManager>().tracing = true;
			foreach( var state in new[] { new PriorityManager.PriorityState( "Menu", 5, Layer.Gui ), new PriorityManager.PriorityState( "Notification", 10, Layer.Gui ), new PriorityManager.PriorityState( "Controls", 5, Layer.Control ) } )
			{
				PriorityManager.Instance.RemovePriorityState( state );
				var go = new GameObject( state.name );
				go.SetActive( false );
				var sample = go.AddComponent<PriorityManagerSample.PriorityState>();
				sample.priorityState = state;
				sample.layerToAdd = Layer.Interaction;
				go.SetActive( true );
			}
		}
	}
}
