/*
 * Drives the player with two on-screen joysticks: the left one moves the navigation object, and
 * the right one turns it and makes it jump on a double tap. OnEnable registers two priority states
 * and builds the joystick GameObjects under one hidden root. OnBecomeActive and OnBecomeUnActive
 * show or hide that root and enable or reset the joysticks. Each frame GlobalUpdate takes the
 * focus state while a finger is on either joystick, and MoveUpdate and LookAtUpdate act only while
 * both _canControl and that focus state can be used. OnDisable tears everything down, destroying
 * the root and unregistering the focus state.
 */
using UnityEngine;
using Landenor.Helpers;


namespace Landenor.Navigation 
{
	/// <summary>
	/// Navigation controller that uses an adaptation of iphone's multi touch joysticks.
	/// </summary>
	public class NavigationController_TouchPad : NavigationController
	{
		/// <summary>
		/// Inspector settings for the joystick textures and their on-screen size in pixels. The two
		/// base textures are required and the backgrounds are optional.
		/// </summary>
		[System.Serializable]
		public class GUIParams
		{
			public Texture	MoveJoystickTexture;
			public Texture	MoveJoystickBackground;
			public Texture	RotateJoystickTexture;
			public Texture	RotateJoystickBackground;
			public float	JoystickWidth	= 80.0f;
			public float	JoystickHeight	= 80.0f;
		}
		
		/// <summary>
		/// SetupJoystick assigns these values to each Joystick when the joysticks are built. Later
		/// edits therefore do not reach existing joysticks until OnDisable destroys them and the
		/// next OnEnable rebuilds them.
		/// </summary>
		[System.Serializable]
		public class JoysticksParams
		{
			public bool 	FadeGUI;
			public bool		Normalize;
			public bool 	UseJoysticksAsTouchpads 	= true;
			public float	FadeAlphaActive				= 0.5f;
			public float	FadeAlphaInactive			= 0.3f;
			public Vector2	DeadZone					= Vector2.zero;
		}
		
		public GUIParams 		GuiParams;
		public JoysticksParams	JoystickParams;
		
		/// <summary>
		/// Per-controller multipliers, each multiplied by the matching global speed on _navigation.
		/// For example, GlobalWalkSpeed 1 and WalkSpeed 5 give a move vector of length 5.
		/// </summary>
		public float			WalkSpeed		= 5.0f;
		public float			JumpSpeed		= 4.0f;
		public float			RotationSpeed	= 60.0f;
		
		/// <summary>
		/// Taken only while a finger is on either joystick, so moving and turning need both this
		/// state and _canControl to be usable.
		/// </summary>
		PriorityManager.PriorityState	_focusPrioState;
		
		Joystick		_moveJoystick;
		Joystick		_rotateJoystick;
		/// <summary>
		/// Parent of every joystick and background object, so destroying it in OnDisable removes
		/// them all together.
		/// </summary>
		GameObject		_joysticksRootObj;
		
		/// <summary>
		/// Snapshot of _navigation.LockMovement taken in OnEnable. Later changes on _navigation are
		/// not seen until the controller is enabled again.
		/// </summary>
		bool			_lockMovement;

		/// <summary>
		/// Set back to true whenever the rotate joystick has no finger on it. A double tap that is
		/// held down therefore produces one jump, not one jump per frame.
		/// </summary>
		bool			_canJump	= true;
		
		
		#region MonoBehaviour implementation
		
		protected override void OnEnable()
		{
			// add abstract Controler
			base.OnEnable();
			
			// high priority to can control
			_canControl = new PriorityManager.PriorityState("NavigationController_TouchPad",
			                                            	6,
			                                            	PriorityManager.PriorityState.Layer.Control,
			                                            	PriorityManager.PriorityState.SameLevelAlreadyHere.Launch,
			                                            	PriorityManager.PriorityState.HigherLevelAlreadyHere.Nothing,
			                                            	PriorityManager.PriorityState.HigherLevelComming.Hide,
			                                            	false);
			// Control is requested at once, whereas _focusPrioState is only requested from
			// GlobalUpdate when a finger touches a joystick.
			_canControl.TryTakeFocus();
			
			// high priority on focus
			_focusPrioState = new PriorityManager.PriorityState("NavigationController_TouchPad_Focus",
			                                            		6,
			                                            		PriorityManager.PriorityState.Layer.Control,
			                                            		PriorityManager.PriorityState.SameLevelAlreadyHere.Launch,
			                                            		PriorityManager.PriorityState.HigherLevelAlreadyHere.Nothing,
			                                            		PriorityManager.PriorityState.HigherLevelComming.Hide);
			
			// lock movement stuff
			_lockMovement 		= _navigation.LockMovement;
			_canJump			= true;
			
			// Called after both priority states exist. If a base texture is missing the joysticks
			// stay null, and every update below skips its work through its null checks.
			CreateJoysticks();
		}
		
		void CreateJoysticks()
		{
			// Both base textures must be set. A null background is allowed and simply is not
			// created.
			if ( (GuiParams.MoveJoystickTexture == null) ||
				 (GuiParams.RotateJoystickTexture == null) )
			{
				Trace.Error("Navigation",
			    			"[NavigationController_TouchPad] CreateJoysticks(): Movement Joystick base texture and/or Rotation Joystick base texture is not corretly set !");
				return;
			}
			
			// Create Root object
			_joysticksRootObj 					= new GameObject("NavigControl_TouchPad");
			// The root is placed beside the navigation object under that object's parent, not
			// under the navigation object itself.
			_joysticksRootObj.transform.parent	= _navigation.transform.parent;
			
			// Create MoveJoystick texture (and background)
			GameObject moveJoystickObj;
		
			moveJoystickObj							= new GameObject("MoveJoystick");
			if (GuiParams.MoveJoystickBackground != null)
			{
				// When a background exists, the knob is moved to z 1 so its GUITexture draws above
				// the background, which stays at z 0.
				moveJoystickObj.transform.position			= new Vector3(0.0f, 0.0f, 1.0f);
			}
			// A zero x/y scale makes the GUITexture use pixelInset as its on-screen rectangle in
			// pixels. This puts the move joystick in the bottom-left corner, JoystickWidth by
			// JoystickHeight in size.
			moveJoystickObj.transform.localScale		= new Vector3(0.0f, 0.0f, 1.0f);
			moveJoystickObj.AddComponent<GUITexture>();
			moveJoystickObj.guiTexture.texture			= GuiParams.MoveJoystickTexture;
			moveJoystickObj.guiTexture.pixelInset		= new Rect(0, 0,
			                                                   	   GuiParams.JoystickWidth, GuiParams.JoystickHeight);
			
			_moveJoystick 							= moveJoystickObj.AddComponent<Joystick>();
			SetupJoystick(_moveJoystick);
			// Joysticks start disabled; OnBecomeActive enables them.
			_moveJoystick.Disable();
			
			moveJoystickObj.transform.parent		= _joysticksRootObj.transform;
			
			if (GuiParams.MoveJoystickBackground != null)
			{
				// Create background
				GameObject moveJoystickBg;
			
				moveJoystickBg	= new GameObject("MoveJoystick_Bg");
				moveJoystickBg.transform.localScale			= new Vector3(0.0f, 0.0f, 1.0f);
				moveJoystickBg.AddComponent<GUITexture>();
				moveJoystickBg.guiTexture.texture			= GuiParams.MoveJoystickBackground;
				moveJoystickBg.guiTexture.pixelInset		= new Rect(0, 0,
				                                                       GuiParams.JoystickWidth, GuiParams.JoystickHeight);
				
				moveJoystickBg.transform.parent			= _joysticksRootObj.transform;
			}
			
			// Create RotateJoystick texture (and background)
			GameObject rotateJoystickObj;
		
			rotateJoystickObj							= new GameObject("RotateJoystick");
			if (GuiParams.RotateJoystickBackground != null)
			{
				rotateJoystickObj.transform.position		= new Vector3(0.0f, 0.0f, 1.0f);
			}
			rotateJoystickObj.transform.localScale		= new Vector3(0.0f, 0.0f, 1.0f);
			rotateJoystickObj.AddComponent<GUITexture>();
			rotateJoystickObj.guiTexture.texture		= GuiParams.RotateJoystickTexture;
			// Anchored to the bottom-right corner: on a screen 1024 pixels wide with JoystickWidth
			// 80, the inset starts at x 944. The value is computed only once here, so a later
			// screen resize does not move it.
			rotateJoystickObj.guiTexture.pixelInset		= new Rect(Screen.width - GuiParams.JoystickWidth, 0,
			                                                   	   GuiParams.JoystickWidth, GuiParams.JoystickHeight);
			
			_rotateJoystick 							= rotateJoystickObj.AddComponent<Joystick>();
			SetupJoystick(_rotateJoystick);
			_rotateJoystick.Disable();
			
			rotateJoystickObj.transform.parent			= _joysticksRootObj.transform;
			
			if (GuiParams.RotateJoystickBackground != null)
			{
				// Create background
				GameObject rotateJoystickBg;
			
				rotateJoystickBg	= new GameObject("RotateJoystick_Bg");
				rotateJoystickBg.transform.localScale			= new Vector3(0.0f, 0.0f, 1.0f);
				rotateJoystickBg.AddComponent<GUITexture>();
				rotateJoystickBg.guiTexture.texture				= GuiParams.RotateJoystickBackground;
				rotateJoystickBg.guiTexture.pixelInset			= new Rect(Screen.width - GuiParams.JoystickWidth, 0,
				                                                           GuiParams.JoystickWidth, GuiParams.JoystickHeight);
				
				rotateJoystickBg.transform.parent				= _joysticksRootObj.transform;
			}
			
			// The whole set stays hidden until OnBecomeActive shows it.
			_joysticksRootObj.SetActive(false);
		}
		
		void SetupJoystick(Joystick _joystick)
		{
			if (_joystick == null)
			{
				return;
			}
			
			_joystick.touchPad		= JoystickParams.UseJoysticksAsTouchpads;
			_joystick.fadeGUI		= JoystickParams.FadeGUI;
			_joystick.fadeAlphaActive	= JoystickParams.FadeAlphaActive;
			_joystick.fadeAlphaInactive	= JoystickParams.FadeAlphaInactive;
			_joystick.deadZone			= JoystickParams.DeadZone;
			_joystick.normalize			= JoystickParams.Normalize;
		}
		
		protected override void GlobalUpdate()
		{
			base.GlobalUpdate();
			
			// update focus on/off
			if ( ((_moveJoystick != null) && (_moveJoystick.isFingerDown))
			     || ((_rotateJoystick != null) && (_rotateJoystick.isFingerDown)) )
			{
				// Focus follows the fingers on every frame: it is requested while either joystick
				// is touched and released as soon as neither is.
				_focusPrioState.TryTakeFocus();
			}
			else
			{
				_focusPrioState.LeaveFocus();
			}
		}
		
		protected override void MoveUpdate()
		{
			base.MoveUpdate();
			
			if ( (_lockMovement == false)
			     && (_moveJoystick != null)
			     && (_canControl.CanBeUse())
			     && (_focusPrioState.CanBeUse()) )
			{
				// The stick's x and y become local x and z and are turned into world space by the
				// navigation transform. Pushing the stick up therefore walks forward relative to
				// where the player faces.
				_moveDirection 	= _navigation.transform.TransformDirection(new Vector3(_moveJoystick.position.x, 0.0f, _moveJoystick.position.y));
				
				if (_navigation.ApplyGravity)
				{
					// With gravity on, any vertical part from a tilted transform is removed so the
					// player walks along the ground.
					_moveDirection.y	= 0.0f;
				}
				
				// Normalizing keeps only the direction, so a half-pushed stick walks as fast as a
				// fully pushed one. A centred stick gives a zero vector, which Unity's Normalize
				// leaves at zero.
				_moveDirection.Normalize();
				
				_moveDirection		*= _navigation.GlobalWalkSpeed * WalkSpeed;
				
				_navigation.Move(_moveDirection);
			}
		}
		
		protected override void GroundedUpdate()
		{
			base.GroundedUpdate();
			
			// Jumping checks only _canControl, not the focus state, and reads taps from the rotate
			// joystick.
			if ( (_lockMovement == false)
			     && (_rotateJoystick != null)
			     && (_canControl.CanBeUse()) )
			{
				bool jump	= false;
				
				if (_rotateJoystick.isFingerDown == false)
				{
					_canJump	= true;
				}
				
				// Two or more taps on the rotate joystick jump once. _canJump then stays false
				// until the finger lifts.
				if ( (_canJump == true) 
				     && (_rotateJoystick.tapCount >= 2) )
				{
					jump		= true;
					_canJump	= false;
				}
				
				if (jump == true)
				{
					_navigation.Jump(_navigation.GlobalJumpSpeed * JumpSpeed);
				}
			}
		}
		
		protected override void LookAtUpdate()
		{
			base.LookAtUpdate();
			
			if ((_rotateJoystick != null)
			    && (_canControl.CanBeUse())
			    && (_focusPrioState.CanBeUse()))
			{
				// Unlike movement, turning scales with how far the stick is pushed and with frame
				// time. For example, x 0.5, GlobalRotationSpeed 1, RotationSpeed 60 and a 0.02 s
				// frame give 0.6 per frame.
				_rotationX 			= _rotateJoystick.position.x * _navigation.GlobalRotationSpeed * RotationSpeed * Time.deltaTime;
				
				if (_navigation.LockVerticalLook == false)
				{
					_rotationY			= _rotateJoystick.position.y * _navigation.GlobalRotationSpeed * RotationSpeed * Time.deltaTime;
				}
				
				_navigation.Rotate(_rotationX, _rotationY);
			}
		}
		
		protected override void OnBecomeActive()
		{
			base.OnBecomeActive();
			
			if (_moveJoystick != null)
			{
				_moveJoystick.Enable();
			}
			
			if (_rotateJoystick != null)
			{
				_rotateJoystick.Enable();
			}
			
			if (_joysticksRootObj != null)
			{
				_joysticksRootObj.SetActive(true);
			}
		}
		
		protected override void OnBecomeUnActive()
		{
			base.OnBecomeUnActive();
			
			// Focus is dropped here because GlobalUpdate may have left it held while a finger was
			// down.
			if (_focusPrioState.CanBeUse())
			{
				_focusPrioState.LeaveFocus();
			}
			
			if (_moveJoystick != null)
			{
				_moveJoystick.Restart();
				_moveJoystick.Disable();
			}
			
			if (_rotateJoystick != null)
			{
				_rotateJoystick.Restart();
				_rotateJoystick.Disable();
			}
			
			if (_joysticksRootObj != null)
			{
				_joysticksRootObj.SetActive(false);
			}
		}
		
		protected override void OnDisable()
		{	
			if (_moveJoystick != null)
			{
				_moveJoystick.Disable();
				_moveJoystick	= null;
			}
			
			if (_rotateJoystick != null)
			{
				_rotateJoystick.Disable();
				_rotateJoystick	= null;
			}
			
			if (_joysticksRootObj != null)
			{
				// Destroying the root also destroys the joystick and background objects parented
				// under it.
				Destroy(_joysticksRootObj);
				_joysticksRootObj	= null;
			}
			
			if (_focusPrioState != null)
			{
				// The focus state is unregistered only when the PriorityManager singleton still
				// exists; the field is cleared either way.
				if (PriorityManager.Instance != null)
				{
					PriorityManager.Instance.RemovePriorityState(_focusPrioState);
				}
				_focusPrioState			= null;
			}
			
			base.OnDisable();
		}
		
		#endregion
	}
}
