/*
 * Rotates the view from keyboard axes and, while a 2D pan is in progress, from the pan's delta or
 * from mouse motion. A Pan2DGesture is added to the touch camera's object on enable and destroyed
 * on disable. Its state events set the panning flag and delta that LookAtUpdate reads, and take or
 * release the navigation's ControlGUIPriority.
 */
using System;
using System.Collections.Generic;
using Landenor.Helpers;
using UnityEngine;
using TouchScript.Events;
using TouchScript.Gestures;

namespace Landenor.Navigation
{
	public class NavigationController_Look : NavigationController {
		/// <summary>
		/// Multiplies pan deltas directly, with no Time.deltaTime; mouse axes are scaled by a
		/// further 25.
		/// </summary>
		public float RotationSpeed = 20;
		/// <summary>
		/// Multiplies keyboard axes together with Time.deltaTime, so keyboard turning depends on
		/// frame time.
		/// </summary>
		public float KeyboardRotationSpeed = 2;
		
		private Pan2DGesture _lookPan2DGesture;
		private Vector2 _pan2dDeltaPosition = Vector2.zero;
		private bool _pan2d = false;
		
		protected override void OnEnable() {
			base.OnEnable();
			
			_canControl = new PriorityManager.PriorityState("NavigationController_Look", 5, PriorityManager.PriorityState.Layer.Control
															, PriorityManager.PriorityState.SameLevelAlreadyHere.Wait
															, PriorityManager.PriorityState.HigherLevelAlreadyHere.Wait
															, PriorityManager.PriorityState.HigherLevelComming.Hide);
			_canControl.TryTakeFocus();
			
			if (_navigation.TouchCamera != null)
			{
				// The gesture starts disabled and joins the _gestures list when that list exists.
				_lookPan2DGesture = _navigation.TouchCamera.gameObject.AddComponent<Pan2DGesture>();
				_lookPan2DGesture.enabled = false;
				_lookPan2DGesture.StateChanged += onPan2DStateChanged;
				_pan2d = false;
				_pan2dDeltaPosition = Vector2.zero;
				if (_gestures != null)
					_gestures.Add(_lookPan2DGesture);
			}
		}
		
		protected override void GlobalUpdate ()
		{
			base.GlobalUpdate ();
			// Clears the stored delta while panning, so rotation after this point comes only from
			// deltas that later gesture events store.
			if (_pan2d)
				_pan2dDeltaPosition = Vector2.zero;
		}
		
		protected override void LookAtUpdate()
        {
			base.LookAtUpdate();
			
			_rotationX = _rotationY = 0;
			
			// Horizontal keys need the navigation's KeyControlPriority rather than this
			// controller's own control state.
			if (_navigation.KeyControlPriority.CanBeUse())
				_rotationX += Input.GetAxis("Horizontal") * _navigation.GlobalRotationSpeed * KeyboardRotationSpeed * Time.deltaTime;
			if (_canControl.CanBeUse())
			{
				// With GlobalRotationSpeed 1 and RotationSpeed 20, a pan delta x of 3 turns by 60.
				// If the delta x is 0, the mouse X axis times 20 times 25 is used instead.
				if (_pan2d)
				{
					_rotationX += _pan2dDeltaPosition.x * _navigation.GlobalRotationSpeed * RotationSpeed;
					if (_pan2dDeltaPosition.x == 0)
						_rotationX += Input.GetAxis("Mouse X") * _navigation.GlobalRotationSpeed * RotationSpeed * 25.0f;
					// LockVerticalLook blocks pitch from panning and mouse, but not from the
					// Vertical keyboard axis below.
					if (!_navigation.LockVerticalLook)
					{
						_rotationY += _pan2dDeltaPosition.y * _navigation.GlobalRotationSpeed * RotationSpeed;
						if (_pan2dDeltaPosition.y == 0)
							_rotationY += Input.GetAxis("Mouse Y") * _navigation.GlobalRotationSpeed * RotationSpeed * 25.0f;
					}
				}
				
				_rotationY += Input.GetAxis("Vertical") * _navigation.GlobalRotationSpeed * KeyboardRotationSpeed * Time.deltaTime;
			}
			
			_navigation.Rotate(_rotationX, _rotationY);
		}
		
		protected override void OnBecomeUnActive ()
		{
			base.OnBecomeUnActive ();
			
			// Releases ControlGUIPriority if a pan was in progress, so losing activity mid-pan
			// does not keep the focus.
			if (_pan2d)
			{
				_pan2d = false;
				_pan2dDeltaPosition = Vector2.zero;
				_navigation.ControlGUIPriority.LeaveFocus();
			}
		}
		
		protected override void OnDisable()
		{
			if (_lookPan2DGesture != null)
			{
				if (_gestures != null)
					_gestures.Remove(_lookPan2DGesture);
				_lookPan2DGesture.StateChanged -= onPan2DStateChanged;
				UnityEngine.Object.Destroy(_lookPan2DGesture);
				_lookPan2DGesture = null;
			}
			
			base.OnDisable();
		}
		
		private void onPan2DStateChanged (object sender, GestureStateChangeEventArgs gestureStateChangeEventArgs)
		{
			if (!enabled || !_canControl.CanBeUse())
				return;
			
			// Began and Changed take the focus and store the latest delta. Ended, Failed and
			// Cancelled release it. Other states leave everything as it is.
			switch (gestureStateChangeEventArgs.State)
            {
                case Gesture.GestureState.Began:
                case Gesture.GestureState.Changed:
					_navigation.ControlGUIPriority.TryTakeFocus();
					Pan2DGesture slide = sender as Pan2DGesture;
				
					_pan2d = true;
					_pan2dDeltaPosition = slide.DeltaPosition;
	                break;
                case Gesture.GestureState.Ended:
                case Gesture.GestureState.Failed:
                case Gesture.GestureState.Cancelled:
					_navigation.ControlGUIPriority.LeaveFocus();
					_pan2d = false;
	                break;
            }
		}
	}
}
