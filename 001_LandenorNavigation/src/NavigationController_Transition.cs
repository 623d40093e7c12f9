/*
 * Moves the navigation object smoothly to _navigation.TransitionTarget. An iTween tween animates a
 * separate dummy object, and MoveUpdate copies the dummy's pose onto the navigation object each
 * frame while gravity is switched off. EndNavigTransition sets the final orientation, destroys the
 * target and raises OnEndTransition; iTween calls it when the tween completes, or it is called
 * directly when TransitionTime is zero. The tween is paused when the controller loses activity and
 * resumed when it regains it, and OnDisable restores the gravity setting saved earlier.
 */
using UnityEngine;
using Landenor.Helpers;

namespace Landenor.Navigation
{
	public class NavigationController_Transition : NavigationController
	{
		
		/// <summary>
		/// Length of the tween in seconds. A value of 0 places the player on the target at once.
		/// </summary>
		public float				TransitionTime	= 1.0f;
		public iTween.EaseType		EaseType		= iTween.EaseType.easeInOutSine;
		
		public delegate void EndTransitionCallback();
		/// <summary>
		/// Raised when the transition ends, after the target has been destroyed.
		/// </summary>
		public EndTransitionCallback OnEndTransition;
		
		Transform	_transitionTarget;
		GameObject	_transitionDummy;
		
		bool		_saveGravity;
		
		bool		_isInTransition;
		
		#region MonoBehaviour implementation
		
		protected override void OnEnable()
		{
			// add abstract Controler
			base.OnEnable();
			// Saved so OnDisable can restore gravity, which the tween path turns off.
			_saveGravity = _navigation.ApplyGravity;
			
			_transitionTarget	= _navigation.TransitionTarget;
			
			// The dummy starts at the player's current pose, so the tween begins from where the
			// player stands.
			_transitionDummy						= new GameObject("Transition_Controller");
			_transitionDummy.transform.position		= _navigation.transform.position;
			_transitionDummy.transform.rotation		= _navigation.transform.localRotation;
			
			// Uses level 7, above the 5 and 6 used by the walk and touch-pad controllers.
			_canControl 	= new PriorityManager.PriorityState("NavigationController_Transition",
			                                           7,
			                                           PriorityManager.PriorityState.Layer.Control,
			                                           PriorityManager.PriorityState.SameLevelAlreadyHere.Launch,
			                                           PriorityManager.PriorityState.HigherLevelAlreadyHere.Nothing,
			                                           PriorityManager.PriorityState.HigherLevelComming.Hide);
			_canControl.TryTakeFocus();
			
			_isInTransition	= false;
		}
		
		protected override void OnBecomeActive()
		{
			base.OnBecomeActive();
			
			// The target pose is computed only on the first activation. Later activations only
			// resume the paused tween.
			if (_isInTransition == false)
			{
				Vector3	finalPos;
				
				if (_navigation.ApplyGravity == true)
				{
					finalPos	= _transitionTarget.position;
					
					RaycastHit raycastHit;
					// With gravity on, a ray cast down from above the target finds the ground, and
					// the player's centre is raised so the controller's bottom sits
					// RayCastThreshold above it. With height 2, center.y 0 and threshold 0.1, the
					// ray starts 0.2 above the target and the final point is 1.1 above the hit. If
					// nothing is hit, the target position is used unchanged.
					if (Physics.Raycast(_transitionTarget.position + Vector3.up * _navigation.CharacController.height * _navigation.RayCastThreshold, -Vector3.up, out raycastHit))
					{
						finalPos	= raycastHit.point + new Vector3(0.0f, (_navigation.CharacController.height * 0.5f - _navigation.CharacController.center.y + _navigation.RayCastThreshold), 0.0f);
					}
				}
				else
				{
					finalPos	= _transitionTarget.position;
				}

				Quaternion rotation;
				
				// With vertical look locked, the target's forward direction is flattened onto the
				// horizontal plane so the player ends up level.
				if (_navigation.LockVerticalLook == true)
				{
					rotation	= Quaternion.LookRotation(new Vector3(_transitionTarget.forward.x, 0.0f, _transitionTarget.forward.z), Vector3.up);
				}
				else
				{
					rotation	= Quaternion.LookRotation(_transitionTarget.forward, Vector3.up);
				}
				
				// no time => kind of cut scene
				if (TransitionTime == 0.0f)
				{
					_saveGravity							= _navigation.ApplyGravity;
					_navigation.transform.position			= finalPos;
					_navigation.transform.localRotation		= rotation;
					EndNavigTransition();
				}
				else
				{
					_isInTransition	= true;

					_saveGravity			= _navigation.ApplyGravity;
					_navigation.ApplyGravity= false;
					
					// On completion iTween sends EndNavigTransition to this GameObject by name.
					// Only the move tween carries that callback; the rotate tween uses the same
					// time and ease.
					iTween.MoveTo(_transitionDummy, iTween.Hash("time", TransitionTime, "position", finalPos, "easeType", EaseType, "oncomplete", "EndNavigTransition", "oncompletetarget", this.gameObject));
					iTween.RotateTo(_transitionDummy, iTween.Hash("time", TransitionTime, "rotation", rotation.eulerAngles, "easeType", EaseType));
				}
			}
			else
			{
				// resume inside here to prevent barmy moment beafore begin tween by Update()
				iTween.Resume(_transitionDummy);
			}
		}
		
		protected override void OnBecomeUnActive()
		{
			base.OnBecomeUnActive();
			
			if (_isInTransition == true)
			{
				iTween.Pause(_transitionDummy);
			}
		}
		
		protected override void MoveUpdate()
		{
			base.MoveUpdate();
			
			if ( (_isInTransition == true)
			     && (_canControl.CanBeUse())
			     )
			{
				// The player follows the dummy only while _canControl is usable.
				_navigation.transform.position		= _transitionDummy.transform.position;
				_navigation.transform.localRotation	= _transitionDummy.transform.rotation;
				
				_navigation.UpdatePlayerRoot();
				_navigation.ResetOriginalOrientation();
			}
		}
		
		protected override void OnDisable()
		{
			if (_transitionDummy != null)
			{
				Destroy(_transitionDummy);
				_transitionDummy	= null;
			}
			
			if (_navigation != null)
			{
				_navigation.ApplyGravity	= _saveGravity;
			}
			
			base.OnDisable();
		}
		
		#endregion
		
		#region Internal
		
		void EndNavigTransition()
		{
			// Cleared first so that MoveUpdate stops copying the dummy's pose.
			_isInTransition	= false;
			
			_navigation.SetOrientation((_navigation.LockVerticalLook == true) ? new Vector3(_transitionTarget.forward.x, 0.0f, _transitionTarget.forward.z) :  _transitionTarget.forward);
			_navigation.DestroyTransitionTarget();
			
			if (OnEndTransition != null)
			{
				OnEndTransition();
			}
		}
		
		#endregion
	}
}
