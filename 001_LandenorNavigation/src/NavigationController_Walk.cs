/*
 * Moves the player from keyboard and mouse input and from TouchScript gestures on the touch
 * camera. While KeyControlPriority is usable, keyboard axes walk, run with Right Shift, jump and
 * turn. A long press takes ClickMovePriority so MoveUpdate walks straight ahead, and a release
 * gesture drops it. A 2D pan takes ControlGUIPriority and feeds its delta, or the mouse axes, into
 * the look rotation. OnEnable adds the gestures to the touch camera and to the inherited _gestures
 * list; OnDisable unsubscribes and destroys them.
 */
using UnityEngine;
using Landenor.Helpers;

namespace Landenor.Navigation 
{
	/// <summary>
	/// Navigation controller with keyboard and mouse as controllers.
	/// </summary>
	public class NavigationController_Walk : NavigationController
	{
		public float	WalkSpeed						= 5.0f;
		public float	RunSpeed						= 10.0f;
		public float	JumpSpeed						= 4.0f;
		public float	RotationSpeed					= 20.0f;
		/// <summary>
		/// Used for keyboard turning and scaled by frame time, unlike RotationSpeed, which scales
		/// pan deltas.
		/// </summary>
		public float	KeyboardRotationSpeed			= 2.0f;
		
		/// <summary>
		/// How long a touch must be held, and how far it may drift, for a long press to count.
		/// OnEnable assigns both to the gesture.
		/// </summary>
		public float 	LongPressMoveTime				= 1.0f;
		public float 	LongPressMoveDistanceLimit		= 1.0f;
		/// <summary>
		/// When true, Horizontal strafes and Horizontal2 turns; when false, the two axes swap
		/// roles.
		/// </summary>
		public	bool	UseStrafe;
		
		LongPressGestureExtended	_walkLongPressGesture;
		TouchScript.Gestures.ReleaseGesture	_walkReleaseGesture;
		
		Pan2DGesture		_walkPan2DGesture;
		public Pan2DGesture WalkPan2DGesture { get { return _walkPan2DGesture; } }
		
		/// <summary>
		/// Latest pan delta. onPan2DStateChanged sets it and GlobalUpdate clears it.
		/// </summary>
		Vector2		_pan2dDeltaPosition					= Vector2.zero;
		
		bool		_pan2d;
		
		#region MonoBehaviour implementation
		
		protected override void OnEnable()
		{
			// add abstract Controler
			base.OnEnable();
			
			_canControl 	= new PriorityManager.PriorityState("NavigationController_Walk",
			                                           5,
			                                           PriorityManager.PriorityState.Layer.Control,
			                                           PriorityManager.PriorityState.SameLevelAlreadyHere.Launch,
			                                           PriorityManager.PriorityState.HigherLevelAlreadyHere.Nothing,
			                                           PriorityManager.PriorityState.HigherLevelComming.Hide);
			_canControl.TryTakeFocus();
			
			// Without a touch camera no gestures are created and only keyboard and mouse input
			// work. The null checks in OnDisable cover that case.
			if (_navigation.TouchCamera != null)
			{
				_walkLongPressGesture 	= _navigation.TouchCamera.gameObject.AddComponent<LongPressGestureExtended>();
				_walkLongPressGesture.TimeToPress	= LongPressMoveTime;
				_walkLongPressGesture.DistanceLimit	= LongPressMoveDistanceLimit;
				_walkLongPressGesture.enabled		= false;
				_walkLongPressGesture.StateChanged	+= onPress;
				
				_walkReleaseGesture		= _navigation.TouchCamera.gameObject.AddComponent<TouchScript.Gestures.ReleaseGesture>();
				_walkReleaseGesture.enabled			= false;
				_walkReleaseGesture.StateChanged	+= onRelease;
				
				_walkPan2DGesture		= _navigation.TouchCamera.gameObject.AddComponent<Pan2DGesture>();
				_walkPan2DGesture.enabled		= false;
				_walkPan2DGesture.StateChanged	+= onPan2DStateChanged;
				
				_pan2d					= false;
				_pan2dDeltaPosition		= Vector2.zero;

				// The gestures are created disabled and this class never enables them; it only
				// adds them to the inherited _gestures list.
				if (_gestures != null)
				{
					_gestures.Add(_walkLongPressGesture);
					_gestures.Add(_walkReleaseGesture);
					_gestures.Add(_walkPan2DGesture);
				}
			}
		}
		
		protected override void GlobalUpdate()
		{
			base.GlobalUpdate();
			
			if (_pan2d == true)
			{
				// While a pan is active the stored delta is zeroed, so the delta from one event is
				// not applied again on later frames. LookAtUpdate falls back to the mouse axes
				// whenever the delta is zero.
				_pan2dDeltaPosition		= Vector2.zero;
			}
		}
		
		protected override void MoveUpdate()
		{
			base.MoveUpdate();

			if ( (_navigation.KeyControlPriority.CanBeUse() == true)
			    || (_navigation.ClickMovePriority.CanBeUse() == true)
			    )
			{
				// Click-move wins over the keyboard: while ClickMovePriority is usable the player
				// walks straight forward and the keyboard axes are ignored.
				if (_navigation.ClickMovePriority.CanBeUse() == false)
				{
					_moveDirection = new Vector3((UseStrafe == true) ? Input.GetAxis("Horizontal") : Input.GetAxis("Horizontal2"),
				                             0,
				                             Input.GetAxis("Vertical"));
				}
				else
				{
					_moveDirection = new Vector3(0,
					                             0,
					                             1.0f);
				}
				
				_moveDirection	= _navigation.transform.TransformDirection(_moveDirection);
				
				if (_navigation.ApplyGravity)
				{
					_moveDirection.y	= 0.0f;
				}
				
				// Normalizing keeps only the direction, so diagonal input such as (1, 0, 1)
				// becomes about (0.71, 0, 0.71) and moves no faster than straight input. Zero
				// input stays zero.
				_moveDirection.Normalize();
				
				// Run
				if (Input.GetKey(KeyCode.RightShift))
				{
					// Holding Right Shift uses RunSpeed: GlobalRunSpeed 1 and RunSpeed 10 give a
					// length of 10, against 5 for walking.
					_moveDirection *= _navigation.GlobalRunSpeed * RunSpeed;
				}
				else
				{
					_moveDirection	*= _navigation.GlobalWalkSpeed * WalkSpeed;
				}
				
				_navigation.Move(_moveDirection);
			}
		}
		
		protected override void GroundedUpdate()
		{
			base.GroundedUpdate();

			if (_navigation.KeyControlPriority.CanBeUse() == true)
			{
				if (Input.GetButton("Jump"))
				{
					// A jump is requested on every grounded frame while the button is held.
					_navigation.Jump(_navigation.GlobalJumpSpeed * JumpSpeed);
					
					if (_navigation.DebugTraces == true)
					{
						Debug.Log("[NavigationController_Walk] GroundedUpdate(): Jump = " + (_navigation.GlobalJumpSpeed * JumpSpeed));
					}
				}
			}
		}
		
		protected override void LookAtUpdate()
		{
			base.LookAtUpdate();
			
			// Both angles are reset every frame and then built up from the keyboard and pan inputs
			// below.
			_rotationX = _rotationY = 0.0f;
			
			if (_navigation.KeyControlPriority.CanBeUse() == true)
			{
				if (UseStrafe == false)
				{
					_rotationX = Input.GetAxis("Horizontal") * _navigation.GlobalRotationSpeed * KeyboardRotationSpeed * Time.deltaTime;
				}
				else
				{
					_rotationX = Input.GetAxis("Horizontal2") * _navigation.GlobalRotationSpeed * KeyboardRotationSpeed * Time.deltaTime;
				}
			}
			
			if ( (_canControl.CanBeUse() == true)
			    || (_navigation.ClickMovePriority.CanBeUse()== true) )
			{
				if (_pan2d == true)
				{
					// Pan deltas are per-event amounts, so they are not multiplied by
					// Time.deltaTime.
					_rotationX += _pan2dDeltaPosition.x * _navigation.GlobalRotationSpeed * RotationSpeed;
					
					if (_pan2dDeltaPosition.x == 0.0f)
					{
						// When the pan delta is zero the mouse axis is used instead, scaled by an
						// extra factor of 25.
						_rotationX += Input.GetAxis("Mouse X") * _navigation.GlobalRotationSpeed * RotationSpeed * 25.0f;
					}
					
					if (_navigation.LockVerticalLook == false)
					{
						_rotationY += _pan2dDeltaPosition.y * _navigation.GlobalRotationSpeed * RotationSpeed;
						
						if (_pan2dDeltaPosition.y == 0.0f)
						{
							_rotationY += Input.GetAxis("Mouse Y") * _navigation.GlobalRotationSpeed * RotationSpeed * 25.0f;
						}
					}
				}
				
				// Vertical2 adds keyboard tilt whether or not a pan is active.
				_rotationY += Input.GetAxis("Vertical2") * _navigation.GlobalRotationSpeed * KeyboardRotationSpeed * Time.deltaTime;
			}
			
			// Rotate is called every frame, with zero angles when no input applies.
			_navigation.Rotate(_rotationX, _rotationY);
		}
		
		protected override void OnBecomeUnActive()
		{
			base.OnBecomeUnActive();
			
			// Focus taken through gestures is released here so that a click-move or pan in
			// progress does not stay held.
			if (_navigation.ClickMovePriority.CanBeUse() == true)
			{
				_navigation.ClickMovePriority.LeaveFocus();
			}
			
			if (_pan2d == true)
			{
				_pan2d				= false;
				_pan2dDeltaPosition	= Vector2.zero;
				_navigation.ControlGUIPriority.LeaveFocus();
			}
		}
		
		protected override void OnDisable()
		{
			if (_walkLongPressGesture != null)
			{
				if (_gestures != null)
				{
					_gestures.Remove(_walkLongPressGesture);
				}
				
				_walkLongPressGesture.StateChanged	-= onPress;
				Destroy(_walkLongPressGesture);
				_walkLongPressGesture				= null;
			}
			
			if (_walkReleaseGesture != null)
			{
				if (_gestures != null)
				{
					_gestures.Remove(_walkReleaseGesture);
				}
				
				_walkReleaseGesture.StateChanged	-= onRelease;
				Destroy(_walkReleaseGesture);
				_walkReleaseGesture					= null;
			}
			
			if (_walkPan2DGesture != null)
			{
				if (_gestures != null)
				{
					_gestures.Remove(_walkPan2DGesture);
				}
				_walkPan2DGesture.StateChanged		-= onPan2DStateChanged;
				Destroy(_walkPan2DGesture);
				_walkPan2DGesture					= null;
			}
			
			base.OnDisable();
		}
		
		#endregion
		
		#region on gestures events
		void onPress(object sender, TouchScript.Events.GestureStateChangeEventArgs gestureStateChangeEventArgs)
		{
			// Gesture events are ignored while this component is disabled or _canControl is not
			// usable.
			if ( (enabled == false)
			    ||	(_canControl.CanBeUse() == false) )
			{
				return;
			}
			
			if (gestureStateChangeEventArgs.State == TouchScript.Gestures.Gesture.GestureState.Ended)
			{
				// A long press that ends starts click-move walking; onRelease stops it.
				_navigation.ClickMovePriority.TryTakeFocus();
			}
		}

		void onRelease(object sender, TouchScript.Events.GestureStateChangeEventArgs gestureStateChangeEventArgs)
		{
			if ( (enabled == false)
			    ||	(_canControl.CanBeUse() == false) )
			{
				return;
			}
			
			if (gestureStateChangeEventArgs.State == TouchScript.Gestures.Gesture.GestureState.Ended)
			{
				_navigation.ClickMovePriority.LeaveFocus();
			}
		}

		void onPan2DStateChanged(object sender, TouchScript.Events.GestureStateChangeEventArgs gestureStateChangeEventArgs)
		{
			if ( (enabled == false)
			    ||	(_canControl.CanBeUse() == false) )
			{
				return;
			}
			
			switch (gestureStateChangeEventArgs.State)
			{
				case TouchScript.Gestures.Gesture.GestureState.Began:
				case TouchScript.Gestures.Gesture.GestureState.Changed:
					// Began and Changed both take the GUI focus and store the latest delta.
					_navigation.ControlGUIPriority.TryTakeFocus();
				
					// sender is the Pan2DGesture this handler was subscribed to in OnEnable.
					Pan2DGesture curValue	= sender as Pan2DGesture;
				
					_pan2d					= true;
					_pan2dDeltaPosition		= curValue.DeltaPosition;
					break;
				
				case TouchScript.Gestures.Gesture.GestureState.Ended:
				case TouchScript.Gestures.Gesture.GestureState.Failed:
				case TouchScript.Gestures.Gesture.GestureState.Cancelled:
					// Ended, Failed and Cancelled all end the pan and release the GUI focus.
					_pan2d					= false;
					_navigation.ControlGUIPriority.LeaveFocus();
					break;
			}
		}
		#endregion
	}
}
