/*
 * Drives a camera that orbits a target transform from mouse, keyboard axes, touch pan and pinch
 * gestures, and an optional idle auto-rotation. OnEnable picks the start distance and pose, either
 * fresh from the target or from the pose saved at the last OnDisable. Init seeds the orbit angles
 * from the camera's current rotation and attaches the touch gestures. Each GlobalUpdate then
 * computes target angles, then a target distance, then damps the camera toward them. The gesture
 * callbacks only store per-event deltas, which GlobalUpdate consumes and clears once per frame.
 */
using UnityEngine;
using Landenor.Helpers;
using TouchScript.Gestures;
using TouchScript.Events;

namespace Landenor.Navigation
{
	public class NavigationCamera_Orbit : NavigationCamera
	{
		//! \brief Contains the camera position inputs.
		[System.Serializable]
		public class Params
		{
			public Transform		Target;

			public GameObject		BoundingGameObject;

			/// <summary>
			/// Multiplied by pan deltas and by the navigation's GlobalRotationSpeed; plain mouse
			/// axes get a further factor of 20.
			/// </summary>
			public float			RotationSpeed 					= 20f;
			public float			KeyboardRotationSpeed 			= 2f;
			public float			RotationDampingFactor 			= 15f;
			/// <summary>
			/// ClampAngle wraps angles into -180..180 before clamping, so X limits of ±360 leave
			/// yaw unlimited.
			/// </summary>
			public float			RotationXMinLimit 				= -360.0f;
			public float			RotationXMaxLimit 				= 360.0f;
			public float			RotationYMinLimit 				= -80f;
			public float			RotationYMaxLimit				= 80f;

			public float			StartZoom						= 4.0f;
			public float			ZoomMinimumDistance				= 1f;
			public float			ZoomMaximumDistance				= 10f;
			public float			ZoomSpeed						= 5.0f;
			public float			ZoomAxisSpeed					= 5.0f;
			public float			KeyboardZoomSpeed				= 0.2f;
			public float			TouchZoomSpeed					= 0.5f;
			public float			ZoomDampingFactor				= 10f;

			/// <summary>
			/// Fraction of the viewport's larger dimension that the bounding object should fill
			/// when it is in view.
			/// </summary>
			public float			BoundingScale					= 1f;
			public float			BoundingZoomSpeed				= 0.2f;

			public bool				AutoRotate						= false;
			public float			AutoRotateSpeedX				= 1f;
			public float			AutoRotateSpeedY				= 0f;
			/// <summary>
			/// Seconds for the auto-rotate speed to approach AutoRotateSpeedX; it is used as a
			/// divisor every frame.
			/// </summary>
			public float			AutoRotateAccelerationTimeX		= 0.5f;
			public float			AutoRotateAccelerationTimeY		= 0.5f;
			/// <summary>
			/// Seconds with no pan input before auto-rotation starts.
			/// </summary>
			public float			AutoRotateNoMoveTime			= 2f;

			public bool				SavePosition					= false;
		}
		public Params						Parameters;

		private Transform					_prevTarget = null;

		//Camera inputs
		private float						_angleX, _angleY;

		private Quaternion					_rotation;
		private float						_savedCamDistance;
		private float						_camDistance;
		/// <summary>
		/// Desired distance that input and bounding adjust; _camDistance follows it with damping.
		/// </summary>
		private float						_camDistanceTo;

		private Vector2						_pan2dDeltaPosition = Vector2.zero;
		private Pan2DGesture				_orbitCamPan2DGesture;
		private bool 						_pan2d;

		private Scale2DGesture				_orbitCamScale2DGesture;
		private bool						_scale2d;
		private float						_scale2dDeltaScale;

		private float						_autoRotateCurSpeedX, _autoRotateCurSpeedY;
		private float						_autoRotateCurNoMoveTime;

		private Vector3						_orbitSavedPos;
		private Quaternion					_orbitSavedRot;
		private float						_orbitSavedDist;

		private bool						_initialPosForced = false;
		/// <summary>
		/// Set by SetInitialPosAndRot and cleared in OnDisable, so a forced pose applies only to
		/// the next enable.
		/// </summary>
		private bool						_initialPosAndRotForced = false;

		public void SetInitialPos(Vector3 _initPos) {
			_initialPos = _initPos;
			_initialPosForced = true;
		}

		public void SetInitialPosAndRot(Vector3 _initialPos, Vector3 _initialRot) {
			this._initialPos = _initialPos;
			this._initialRot = _initialRot;
			
			_initialPosAndRotForced = true;
		}


		public Vector3 TargetPosition
		{
			get {
								
				// Without a bounding object, the orbit centre is the target's pivot.
				if (Parameters.BoundingGameObject == null)
					return Parameters.Target.position;
				
				// Having a collider chooses renderer-based bounds; otherwise geometry bounds are
				// used. ComputeOrbitCameraDistance makes the same choice.
				if (Parameters.BoundingGameObject.collider != null)
				{
					Bounds _bounds = Math.GetGameObjectBounds(Parameters.BoundingGameObject, Math.BoundsComputationType.GlobalRenderer);
					return _bounds.center;
				}
				
				return Math.GetGameObjectBounds(Parameters.BoundingGameObject, Math.BoundsComputationType.LandenorLocalGeometry).center;

			}
		}
		
		protected override void OnEnable()
		{
			base.OnEnable();
			
			_canControl = new PriorityManager.PriorityState("NavigationCamera_Orbit", 9,
				PriorityManager.PriorityState.Layer.Control,
				PriorityManager.PriorityState.SameLevelAlreadyHere.Launch,
				PriorityManager.PriorityState.HigherLevelAlreadyHere.Wait,
				PriorityManager.PriorityState.HigherLevelComming.Hide);

			// A fresh pose is computed when the target changed or saving is off; otherwise the
			// pose stored by OnDisable is reused.
			if (_prevTarget != Parameters.Target || !Parameters.SavePosition)
			{
				if (!_initialPosAndRotForced)
				{
					// Saving camera distance
					_savedCamDistance = _navigation.CameraDistance;
					
					// Use defined distance if non-zero
					_camDistanceTo = Parameters.StartZoom;
					// StartZoom is clamped to the zoom range, e.g. StartZoom 12 with limits 1..10
					// gives a start distance of 10.
					_camDistanceTo = Mathf.Clamp(_camDistanceTo, Parameters.ZoomMinimumDistance, Parameters.ZoomMaximumDistance);
					
					// Set as navigation distance
					_camDistance = _camDistanceTo;
					_navigation.CameraDistance = _camDistance;
					
					// Compute initial camera transform
					_initialPos = TargetPosition + Parameters.Target.forward * _camDistance;
					float oldAngle = Parameters.Target.eulerAngles.z;
					Parameters.Target.eulerAngles = new Vector3(Parameters.Target.eulerAngles.x, Parameters.Target.eulerAngles.y, 0f);
					_initialRot = Quaternion.LookRotation(-Parameters.Target.forward, Parameters.Target.up).eulerAngles;
					Parameters.Target.eulerAngles = new Vector3(Parameters.Target.eulerAngles.x, Parameters.Target.eulerAngles.y, oldAngle);
				}
				else
				{
					_camDistanceTo = Parameters.StartZoom;
					_camDistance = _camDistanceTo;

					// With a forced pose, the zoom limits grow to include StartZoom instead of
					// clamping it, and these Parameters changes persist.
					if (Parameters.ZoomMinimumDistance > _camDistanceTo)
					{
						Parameters.ZoomMinimumDistance = _camDistanceTo;
					}
					
					if (Parameters.ZoomMaximumDistance < _camDistanceTo)
					{
						Parameters.ZoomMaximumDistance = _camDistanceTo;
					}

					_savedCamDistance = _navigation.CameraDistance;
				}
			}
			else
			{
				// Use saved distance
				_camDistanceTo = _orbitSavedDist;
				// The saved distance is clamped again because the zoom limits may have changed
				// while disabled.
				_camDistanceTo = Mathf.Clamp(_camDistanceTo, Parameters.ZoomMinimumDistance, Parameters.ZoomMaximumDistance);
				
				// Set as navigation distance
				_camDistance = _camDistanceTo;
				_navigation.CameraDistance = _camDistance;
				
				// Compute initial camera transform
				_initialPos = _orbitSavedPos;
				_initialRot = _orbitSavedRot.eulerAngles;
			}
			
			// GlobalUpdate compares against this to detect a target change.
			_prevTarget = Parameters.Target;

		}

		protected override void Init()
		{
			base.Init();
			
			if (_canControl != null)
				_canControl.TryTakeFocus();
			
			// Seeding the angles and _rotation from the camera's current pose means the first
			// damped frames start from there without a jump.
			_angleX = _navigation.CameraObject.transform.eulerAngles.y;
			_angleY = _navigation.CameraObject.transform.eulerAngles.x;
			_rotation = _navigation.CameraObject.transform.rotation;


			if (_navigation.CameraObject.rigidbody != null)
				_navigation.CameraObject.rigidbody.freezeRotation = true;
			
			if (_navigation.TouchCamera != null)
			{
				// Both gestures are added to the touch camera object in a disabled state and are
				// destroyed again in OnDisable.
				_orbitCamPan2DGesture = _navigation.TouchCamera.gameObject.AddComponent<Pan2DGesture>();
				_orbitCamPan2DGesture.enabled = false;
				_orbitCamPan2DGesture.StateChanged += onPan2DStateChanged;
				_pan2d = false;
				_pan2dDeltaPosition = Vector2.zero;
				
				_orbitCamScale2DGesture = _navigation.TouchCamera.gameObject.AddComponent<Scale2DGesture>();
				_orbitCamScale2DGesture.enabled = false;
				_orbitCamScale2DGesture.StateChanged += onScale2DStateChanged;
				_scale2d = false;
				_scale2dDeltaScale = 0f;
				
				if (_gestures != null)
				{
					_gestures.Add(_orbitCamPan2DGesture);
					_gestures.Add(_orbitCamScale2DGesture);
				}
			}
			
			if (Parameters.AutoRotate)
			{
				_autoRotateCurNoMoveTime = 0.0f;
				_autoRotateCurSpeedX = 0.0f;
				_autoRotateCurSpeedY = 0.0f;
			}
		}
		
		//! \brief Restarts the whole navigation camera to its default position, used when changing target
		private void Restart()
		{
			_navigation.SetCameraMode(true);
		}


		//! \brief This function is called once per frame.
		protected override void GlobalUpdate()
		{
			base.GlobalUpdate();
			
			// Nothing moves while another component holds control priority or there is no target.
			if (Parameters.Target == null || !_canControl.CanBeUse())
				return;
			
			if (_prevTarget != Parameters.Target)
			{
				if (_navigation.DebugTraces)
					Debug.Log ("[NavigationCamera_Orbit] GlobalUpdate(): Orbit camera target has changed, reset the camera !");
			
				// Returning straight after Restart keeps this frame's orbit maths from running
				// against the new target.
				Restart();
				return;
			}
			
			// The order matters: angles and distance are decided first, and ApplyTransform then
			// damps toward both.
			ComputeOrbitCameraRotation();
			ComputeOrbitCameraDistance();
			ApplyTransform();
			
			if (_pan2d)
			{
				// Each gesture delta is applied for one frame only. Until the next Changed event
				// the delta stays zero, and the mouse-axis fallback in ComputeOrbitCameraRotation
				// takes over.
				_pan2dDeltaPosition = Vector2.zero;
			}
			
			if (_scale2d)
			{
				_scale2dDeltaScale = 0f;
			}
		}
		
		//! \brief This function is called once per frame. (only NavigationCamera_Orbit)
		private void ComputeOrbitCameraRotation()
		{
			if (Parameters.AutoRotate)
				_autoRotateCurNoMoveTime += Time.deltaTime;
			else
			{
				_autoRotateCurNoMoveTime = 0.0f;
				_autoRotateCurSpeedX = 0.0f;
				_autoRotateCurSpeedY = 0.0f;
			}
			
			// Pan input restarts the idle timer and drops the auto-rotate speed to zero, so
			// auto-rotation accelerates again from rest afterwards.
			if (_pan2d)
			{
				if (Parameters.AutoRotate)
				{
					_autoRotateCurNoMoveTime = 0.0f;
					_autoRotateCurSpeedX = 0.0f;
					_autoRotateCurSpeedY = 0.0f;
				}
				
				_angleX += _pan2dDeltaPosition.x * _navigation.GlobalRotationSpeed * Parameters.RotationSpeed;
				if (_pan2dDeltaPosition.x == 0f)
					_angleX += Input.GetAxis("Mouse X") * _navigation.GlobalRotationSpeed * Parameters.RotationSpeed * 20f;
				
				_angleY -= _pan2dDeltaPosition.y * _navigation.GlobalRotationSpeed * Parameters.RotationSpeed;
				if (_pan2dDeltaPosition.y == 0f)
					_angleY -= Input.GetAxis("Mouse Y") * _navigation.GlobalRotationSpeed * Parameters.RotationSpeed * 20f;
			}
			
			// Horizontal keys turn yaw opposite to the sign of pan, and Vertical keys change pitch
			// at half the keyboard rate.
			_angleX -= (Input.GetAxis ("Horizontal") + Input.GetAxis ("Horizontal2")) * _navigation.GlobalRotationSpeed * Parameters.KeyboardRotationSpeed * Time.deltaTime;
			_angleY += Input.GetAxis ("Vertical") * _navigation.GlobalRotationSpeed * Parameters.KeyboardRotationSpeed * Time.deltaTime * 0.5f;
			
			if (Parameters.AutoRotate && _autoRotateCurNoMoveTime > Parameters.AutoRotateNoMoveTime)
			{
				// The difference is divided by (AccelerationTime / deltaTime), which approaches
				// the target speed exponentially. With target 1, time 0.5 and dt 0.02, the speed
				// becomes 0.04 on the first frame and about 0.078 on the second.
				float diffX = (Parameters.AutoRotateSpeedX - _autoRotateCurSpeedX) / (Parameters.AutoRotateAccelerationTimeX / Time.deltaTime);
				float diffY = (Parameters.AutoRotateSpeedY - _autoRotateCurSpeedY) / (Parameters.AutoRotateAccelerationTimeY / Time.deltaTime);
				_autoRotateCurSpeedX += diffX;
				_autoRotateCurSpeedY += diffY;
				_angleX += _autoRotateCurSpeedX * Time.deltaTime;
				_angleY += _autoRotateCurSpeedY * Time.deltaTime;
			}
			
			// Example: a pitch of 190 wraps to -170 and then clamps to the -80 limit.
			_angleX = ClampAngle(_angleX, Parameters.RotationXMinLimit, Parameters.RotationXMaxLimit);
			_angleY = ClampAngle(_angleY, Parameters.RotationYMinLimit, Parameters.RotationYMaxLimit);
		}


		
		//! \brief This function is called once per frame. (only NavigationCamera_Orbit)
		private void ComputeOrbitCameraDistance()
		{
			// Manual zoom is used only when no bounding object is visible. The final clamp below
			// runs in every case.
			bool _clampMinMax = true;
			if (Parameters.BoundingGameObject != null)
			{
				Bounds _bounds = new Bounds(_navigation.Camera.transform.position, Vector3.zero);
				if (Parameters.BoundingGameObject.collider != null)
				{
					_bounds = Math.GetGameObjectBounds(Parameters.BoundingGameObject, Math.BoundsComputationType.GlobalRenderer);
				}
				else
				{
					_bounds = Math.GetGameObjectBounds(Parameters.BoundingGameObject, Math.BoundsComputationType.LandenorLocalGeometry);
				}
				
				if (Math.IsVisibleFrom(_bounds, _navigation.Camera))
				{
					_clampMinMax = false;
				
					Bounds _boundsViewport = Math.GetViewportBounds(_bounds, _navigation.Camera);
					
					float _depthOffset = 0.0f;
					if (_boundsViewport.size.x / _navigation.Camera.rect.width >= _boundsViewport.size.y / _navigation.Camera.rect.height)
					{
						// The dominant viewport axis decides. If the object spans 0.5 of the width
						// with BoundingScale 1, the offset is 0.5 and the distance target moves
						// closer. If it overflows the view, the offset is negative and the target
						// moves away.
						_depthOffset = (1.0f - Parameters.BoundingScale * _boundsViewport.size.x / _navigation.Camera.rect.width);
					}
					else
					{
						_depthOffset = (1.0f - Parameters.BoundingScale * _boundsViewport.size.y / _navigation.Camera.rect.height);
					}
					
					// Lerping with BoundingZoomSpeed * deltaTime moves only a small part of the
					// offset each frame, so framing converges gradually.
					_camDistanceTo = Mathf.Lerp(_camDistanceTo, _camDistanceTo - _depthOffset, Parameters.BoundingZoomSpeed * Time.deltaTime);
				}
			}
			
			if (_clampMinMax)
			{
				bool _zoomButton = false;

				try
				{
					// Input.GetButton throws UnityException when the button is not defined in the
					// input settings, so an undefined button simply counts as not pressed.
					_zoomButton = Input.GetButton("Zoom Button");
				}
				catch(UnityException){}

				// The scroll wheel zooms, and while the zoom button is held, vertical mouse
				// movement zooms too.
				_camDistanceTo -= (Input.GetAxis("Mouse ScrollWheel") * Parameters.ZoomSpeed + (_zoomButton ? Input.GetAxis("Mouse Y") : 0f) * Parameters.ZoomAxisSpeed) * Time.deltaTime;
				
				if (_scale2d)
				{
					// The pinch delta is not scaled by deltaTime because it is already a per-event
					// change.
					_camDistanceTo -= _scale2dDeltaScale * Parameters.TouchZoomSpeed;
				}
				
				_camDistanceTo -= Input.GetAxis ("Vertical2") * Parameters.KeyboardZoomSpeed * Time.deltaTime;
			}
			
			_camDistanceTo = Mathf.Clamp(_camDistanceTo, Parameters.ZoomMinimumDistance, Parameters.ZoomMaximumDistance);
		}
		
		//! \brief Applies transform to navigation camera. (only NavigationCamera_Orbit)
		private void ApplyTransform()
		{			
			// With damping 10 and dt 0.02, the distance covers 20% of the remaining gap each
			// frame. A damping of 0 freezes the distance, unlike the rotation branch below, which
			// treats 0 as instant.
			_navigation.CameraDistance = _camDistance = Mathf.Lerp(_camDistance, _camDistanceTo, Parameters.ZoomDampingFactor * Time.deltaTime);
			
			Quaternion _rotationTo = Quaternion.Euler(_angleY, _angleX, 0f);
			if (Parameters.RotationDampingFactor != 0f)
			{
				_rotation = Quaternion.Slerp(_rotation, _rotationTo, Parameters.RotationDampingFactor * Time.deltaTime);
				// Roll is stripped again after Slerp so that interpolation never tilts the
				// horizon.
				_rotation = Quaternion.Euler(_rotation.eulerAngles.x, _rotation.eulerAngles.y, 0f);
			}
			else
			{
				_rotation = _rotationTo;
			}
			
			// The camera sits _camDistance behind the centre along its own view axis. With
			// identity rotation, distance 4 and centre at the origin, it lands at (0,0,-4).
			Vector3 _position = _rotation * new Vector3(0.0f, 0.0f, -_camDistance) + TargetPosition;
			
			_navigation.CameraObject.transform.rotation = _rotation;
			_navigation.CameraObject.transform.position = _position;
		}
		
		//! \brief This function clamps input angle between two angle borders. (only NavigationCamera_Orbit)
		private float ClampAngle(float angle, float min, float max)
		{
			// Only one wrap is done, so the input is expected to lie within -540..540.
			if (angle < -180f)
				angle += 360f;
			if (angle > 180f)
				angle -= 360f;

			return Mathf.Clamp(angle, min, max);
		}
		
		//! \brief overloaded, from priority state manager (PriorityManager)
		protected override void OnBecomeUnActive()
		{
			base.OnBecomeUnActive();
			
			// Dropping focus clears gesture state so stale deltas are not applied when control
			// returns.
			if (_pan2d)
			{
				_pan2d = false;
				_pan2dDeltaPosition = Vector2.zero;
			}
			
			if (_scale2d)
			{
				_scale2d = false;
				_scale2dDeltaScale = 0f;
				// Releases the GUI priority taken by onScale2DStateChanged, since the pinch's
				// Ended event may never be handled once control is lost.
				_navigation.ControlGUIPriority.LeaveFocus();
			}
		}
		
		//! \brief Component reset members when disable (only NavigationCamera_Orbit)
		protected override void OnDisable()
		{
			// Restores the navigation distance captured in OnEnable.
			if (_navigation != null) 
				_navigation.CameraDistance = _savedCamDistance;
			
			if (_orbitCamPan2DGesture != null)
			{
				if (_gestures != null)
					_gestures.Remove(_orbitCamPan2DGesture);
				_orbitCamPan2DGesture.StateChanged -= onPan2DStateChanged;
				UnityEngine.Object.Destroy(_orbitCamPan2DGesture);
				_orbitCamPan2DGesture = null;
			}
			
			if (_orbitCamScale2DGesture != null)
			{
				if (_gestures != null)
					_gestures.Remove(_orbitCamScale2DGesture);
				_orbitCamScale2DGesture.StateChanged -= onScale2DStateChanged;
				UnityEngine.Object.Destroy(_orbitCamScale2DGesture);
				_orbitCamScale2DGesture = null;
			}

			// Saved here and read by OnEnable when the target is unchanged and SavePosition is
			// set.
			if (Parameters.SavePosition)
			{
				_orbitSavedPos = _navigation.CameraObject.transform.position;
				_orbitSavedRot = _navigation.CameraObject.transform.rotation;
				_orbitSavedDist = _camDistance;
			}
			
			_initialPosAndRotForced = false;

			base.OnDisable();			
		}
		
		//! \brief Handles pan gesture state changes (only NavigationCamera_Orbit)
		private void onPan2DStateChanged(object sender, GestureStateChangeEventArgs gestureStateChangeEventArgs)
		{
			if (!enabled || !_canControl.CanBeUse())
				return;
			
			if (Parameters.Target == null)
				return;
			
			switch (gestureStateChangeEventArgs.State)
			{
				case Gesture.GestureState.Began:
				case Gesture.GestureState.Changed:
					// Began and Changed both store the latest delta. End states only clear the
					// flag, and the stale delta is overwritten by the next Began.
					Pan2DGesture panGesture = sender as Pan2DGesture;
					_pan2d = true;
					_pan2dDeltaPosition = panGesture.DeltaPosition;
					break;
				case Gesture.GestureState.Ended:
				case Gesture.GestureState.Failed:
				case Gesture.GestureState.Cancelled:
					_pan2d = false;
					break;
			}
		}
		
		//! \brief Handles scale gesture state changes (only NavigationCamera_Orbit)
		private void onScale2DStateChanged(object sender, GestureStateChangeEventArgs gestureStateChangeEventArgs)
		{
			if (!enabled || !_canControl.CanBeUse())
				return;
			
			if (Parameters.Target == null)
				return;
			
			switch (gestureStateChangeEventArgs.State)
			{
				case Gesture.GestureState.Began:
				case Gesture.GestureState.Changed:
					// A pinch takes GUI focus while it lasts. The focus is left again on any end
					// state or in OnBecomeUnActive.
					_navigation.ControlGUIPriority.TryTakeFocus();
				
					Scale2DGesture scaleGesture = sender as Scale2DGesture;
					_scale2d = true;
					_scale2dDeltaScale = scaleGesture.DeltaScale;
					break;
				case Gesture.GestureState.Ended:
				case Gesture.GestureState.Failed:
				case Gesture.GestureState.Cancelled:
					_scale2d = false;
					_navigation.ControlGUIPriority.LeaveFocus();
					break;
			}
		}
	}
}
