/*
 * An RTS-style camera that moves an invisible target object across the ground and keeps the camera
 * orbiting it at a damped zoom distance. OnEnable creates the target and picks either the start
 * pose or a previously saved pose. Init reads the camera's current transform into the working
 * angles and attaches three touch gestures whose handlers only record an active flag and a
 * per-event delta. Each GlobalUpdate, while the priority state allows control, computes movement,
 * rotation and zoom, applies them, then zeroes the touch deltas. OnDisable restores the navigation
 * distance, destroys the target and gestures, and can store the pose for the next enable.
 */
#region

using System;
using Landenor.Helpers;
using TouchScript.Events;
using TouchScript.Gestures;
using UnityEngine;

#endregion

namespace Landenor.Navigation {
  public class NavigationCamera_RTS : NavigationCamera {
    [Serializable]
    public class Params {
      public Transform StartPosition;
      public Transform MoveFirstBound;
      public Transform MoveSecondBound;
      /// <summary>
      /// Used as the yaw (rotation about Y) of the target and camera. StartYAngle below is the
      /// pitch.
      /// </summary>
      public float StartXAngle;
      public bool SavePosition;
      public bool EnableRotation = true;
      public float MoveSpeed = 5f;
      public float KeyboardMoveSpeed = 0.5f;
      public float MoveDampingFactor = 10f;
      public float StartYAngle = 45;
      public float RotationSpeed = 3f;
      public float TouchRotationSpeed = 30f;
      public float RotationDampingFactor = 15f;
      /// <summary>
      /// ClampAngle first shifts an angle by 360 once when it is outside ±180, so with these ±360
      /// defaults the yaw limit never binds.
      /// </summary>
      public float RotationXMinLimit = -360f;
      public float RotationXMaxLimit = 360f;
      /// <summary>
      /// Pitch range in degrees. With the defaults the camera stays between just above the horizon
      /// and nearly straight down.
      /// </summary>
      public float RotationYMinLimit = 10f;
      public float RotationYMaxLimit = 80f;
      public float StartZoom = 40f;
      public float ZoomMinimumDistance = 10f;
      public float ZoomMaximumDistance = 100f;
      public float ZoomSpeed = 50f;
      public float ZoomAxisSpeed = 5f;
      public float TouchZoomSpeed = 5f;
      public float ZoomDampingFactor = 10f;
      /// <summary>
      /// Passed to Scale2DGesture.ScalingThreshold. TouchRotationThreshold is passed to
      /// Rotate2DGesture.RotationThreshold.
      /// </summary>
      public float TouchZoomThreshold = 1f;
      public float TouchRotationThreshold = 6;
    }

    public Params Parameters;

    // Camera Target
    private Transform _target;

    // Movement Vars
    private Vector3 _moveDirection;
    /// <summary>
    /// Displacement for this frame, in target-local space, from ComputeCameraPosition.
    /// ApplyTransform converts it to world space, and _moveDirection eases toward it.
    /// </summary>
    private Vector3 _moveDirectionWanted;

    // Cam Movement Vars
    private Vector3 _position;

    // Save CamDistance
    private float _savedCamDistance;

    // Distance between Target and Cam
    private float _camDistance;
    /// <summary>
    /// Zoom goal, kept within the zoom limits. _camDistance eases toward it each frame.
    /// </summary>
    private float _camDistanceTo;

    // Rotation Vars
    private float _angleX;
    /// <summary>
    /// Pitch. _angleX is yaw. Both are in degrees and are rebuilt into a rotation in
    /// ApplyTransform.
    /// </summary>
    private float _angleY;
    private Quaternion _rotation;

    // Touch Vars
    private Pan2DGesture _rtsCamPan2DGesture;
    private bool _pan2d;
    /// <summary>
    /// Set by the pan handler and zeroed after each GlobalUpdate, so each touch delta moves the
    /// camera once.
    /// </summary>
    private Vector2 _pan2dDeltaPosition = Vector2.zero;

    private Scale2DGesture _rtsCamScale2DGesture;
    private bool _scale2d;
    private float _scale2dDeltaScale;

    private Rotate2DGesture _rtsCamRotate2DGesture;
    private bool _rotate2d;
    private float _rotate2dDeltaRotation;

    // Reload
    private bool _navigCamSaved;
    /// <summary>
    /// These saved pose fields live on the component, so they survive a disable and are reused by
    /// the next OnEnable when SavePosition is set.
    /// </summary>
    private Vector3 _rtsTargetSavedPos;
    private Quaternion _rtsTargetSavedRot;
    private Vector3 _rtsSavedPos;
    private Quaternion _rtsSavedRot;
    private float _rtsSavedDist;

    #region Methods

    protected override void OnEnable() {
      base.OnEnable();
      // Gates all control: GlobalUpdate and every gesture handler return early while CanBeUse is
      // false.
      _canControl = new PriorityManager.PriorityState("NavigationCamera_RTS", 9, PriorityManager.PriorityState.Layer.Control, PriorityManager.PriorityState.SameLevelAlreadyHere.Launch, PriorityManager.PriorityState.HigherLevelAlreadyHere.Wait, PriorityManager.PriorityState.HigherLevelComming.Stay);
      // Create Target
      var target = new GameObject("RTSCamTarget");
      _target = target.transform;
      // Restored in OnDisable so this camera's zoom does not leak into whatever navigation mode
      // runs next.
      _savedCamDistance = _navigation.CameraDistance;

      // Uses the start pose when saving is off or nothing has been saved yet.
      if (!Parameters.SavePosition || !_navigCamSaved) {
        _target.position = Parameters.StartPosition != null ? Parameters.StartPosition.position : Vector3.zero;
        _target.rotation = Quaternion.Euler(0, Parameters.StartXAngle, 0);

        // Set Camera Distance
        _camDistanceTo = Parameters.StartZoom;
        // StartZoom 40 with limits 10–100 stays 40, while 150 would become 100.
        _camDistanceTo = Mathf.Clamp(_camDistanceTo, Parameters.ZoomMinimumDistance, Parameters.ZoomMaximumDistance);
        _navigation.CameraDistance = _camDistance = _camDistanceTo;

        _initialRot = new Vector3(Parameters.StartYAngle, Parameters.StartXAngle, 0);
        // Places the camera back along -Z, then pitches and yaws that offset. With pitch 45 and
        // distance 40 the offset is about (0, 28.3, -28.3) before yaw, which puts the camera above
        // and behind the target.
        _initialPos = _target.position + Quaternion.Euler(_initialRot) * new Vector3(0, 0, -_camDistance);
      } else {
        _target.position = _rtsTargetSavedPos;
        _target.rotation = _rtsTargetSavedRot;

        _camDistanceTo = _rtsSavedDist;
        _camDistanceTo = Mathf.Clamp(_camDistanceTo, Parameters.ZoomMinimumDistance, Parameters.ZoomMaximumDistance);
        _navigation.CameraDistance = _camDistance = _camDistanceTo;

        _initialPos = _rtsSavedPos;
        // Resumes from the camera pose stored by OnDisable.
        _initialRot = _rtsSavedRot.eulerAngles;
      }
    }

    protected override void Init() {
      base.Init();

      if (_canControl != null) _canControl.TryTakeFocus();

      // Read Initial Values
      _moveDirection = Vector3.zero;
      _moveDirectionWanted = Vector3.zero;
      _position = _navigation.CameraObject.transform.position;
      // eulerAngles come back in 0–360. ClampAngle later maps a pitch of 350 to -10, which the
      // minimum limit then raises to 10.
      _angleX = _navigation.CameraObject.transform.eulerAngles.y;
      _angleY = _navigation.CameraObject.transform.eulerAngles.x;
      _rotation = _navigation.CameraObject.transform.rotation;

      // Init Physics
      if (_navigation.CameraObject.rigidbody != null) _navigation.CameraObject.rigidbody.freezeRotation = true;

      // Add Touch Support
      if (_navigation.TouchCamera != null) {
        // Pan 2D
        _rtsCamPan2DGesture = _navigation.TouchCamera.gameObject.AddComponent<Pan2DGesture>();
        // Added disabled. They are registered in _gestures only when that list exists.
        _rtsCamPan2DGesture.enabled = false;
        _rtsCamPan2DGesture.StateChanged += onPan2DStateChanged;
        _pan2d = false;
        _pan2dDeltaPosition = Vector2.zero;

        // Scale 2D
        _rtsCamScale2DGesture = _navigation.TouchCamera.gameObject.AddComponent<Scale2DGesture>();
        _rtsCamScale2DGesture.ScalingThreshold = Parameters.TouchZoomThreshold;
        _rtsCamScale2DGesture.enabled = false;
        _rtsCamScale2DGesture.StateChanged += onScale2DStateChanged;
        _scale2d = false;
        _scale2dDeltaScale = 0f;

        // Rotate 2D
        _rtsCamRotate2DGesture = _navigation.TouchCamera.gameObject.AddComponent<Rotate2DGesture>();
        _rtsCamRotate2DGesture.RotationThreshold = Parameters.TouchRotationThreshold;
        _rtsCamRotate2DGesture.enabled = false;
        _rtsCamRotate2DGesture.StateChanged += onRotate2DStateChanged;
        // Lets rotate and scale be recognized together, so a two-finger pinch can turn and zoom at
        // once.
        _rtsCamRotate2DGesture.AddFriendlyGesture(_rtsCamScale2DGesture);

        _rotate2d = false;
        _rotate2dDeltaRotation = 0f;

        if (_gestures != null) {
          _gestures.Add(_rtsCamPan2DGesture);
          _gestures.Add(_rtsCamScale2DGesture);
          _gestures.Add(_rtsCamRotate2DGesture);
        }
      }
    }

    protected override void GlobalUpdate() {
      base.GlobalUpdate();

      // Stops all updates once the target is destroyed or when another priority state holds
      // control.
      if (_target == null || !_canControl.CanBeUse()) return;

      // Compute Pan, Rotation and Zoom
      ComputeCameraPosition();
      ComputeCameraRotation();
      ComputeCameraDistance();

      ApplyTransform();

      // A delta is zeroed only while its gesture is active. If no Changed event arrives before the
      // next frame, that frame sees zero.
      if (_pan2d) _pan2dDeltaPosition = Vector2.zero;
      if (_scale2d) _scale2dDeltaScale = 0f;
      if (_rotate2d) _rotate2dDeltaRotation = 0f;
    }

    private void ComputeCameraPosition() {
      if (_pan2d) {
        // Touch deltas are already per event, so no deltaTime is applied, and the sign is inverted
        // so the ground follows the finger. For example, delta x 2 with walk speed 1 and MoveSpeed
        // 5 gives -10. When a delta axis is zero, mouse movement scaled by 25 is used instead.
        _moveDirectionWanted.x = -_pan2dDeltaPosition.x * _navigation.GlobalWalkSpeed * Parameters.MoveSpeed;
        if (_pan2dDeltaPosition.x == 0f) _moveDirectionWanted.x -= Input.GetAxis("Mouse X") * _navigation.GlobalWalkSpeed * Parameters.MoveSpeed * 25f;
        _moveDirectionWanted.z = -_pan2dDeltaPosition.y * _navigation.GlobalWalkSpeed * Parameters.MoveSpeed;
        if (_pan2dDeltaPosition.y == 0f) _moveDirectionWanted.z -= Input.GetAxis("Mouse Y") * _navigation.GlobalWalkSpeed * Parameters.MoveSpeed * 25f;
      } else {
        // Keyboard movement is scaled by frame time. Axis 1, speed 0.5 and deltaTime 0.02 give
        // 0.01 units per frame.
        _moveDirectionWanted.x = Input.GetAxis("Horizontal") * _navigation.GlobalWalkSpeed * Parameters.KeyboardMoveSpeed * Time.deltaTime;
        _moveDirectionWanted.z = Input.GetAxis("Vertical") * _navigation.GlobalWalkSpeed * Parameters.KeyboardMoveSpeed * Time.deltaTime;
      }
    }

    private void ComputeCameraRotation() {
      if (!Parameters.EnableRotation) return;
      // Right mouse drag and the Horizontal2 axis turn the view, and a touch rotation turns it the
      // opposite way. Middle mouse drag changes the pitch.
      if (Input.GetMouseButton(1)) _angleX += Input.GetAxis("Mouse X") * _navigation.GlobalRotationSpeed * Parameters.RotationSpeed * Time.deltaTime;
      _angleX += Input.GetAxis("Horizontal2") * _navigation.GlobalRotationSpeed * Parameters.RotationSpeed * Time.deltaTime;
      if (_rotate2d) _angleX -= _rotate2dDeltaRotation * _navigation.GlobalRotationSpeed * Parameters.TouchRotationSpeed;
      if (Input.GetMouseButton(2)) _angleY += -Input.GetAxis("Mouse Y") * _navigation.GlobalRotationSpeed * Parameters.RotationSpeed * Time.deltaTime;

      _angleX = ClampAngle(_angleX, Parameters.RotationXMinLimit, Parameters.RotationXMaxLimit);
      _angleY = ClampAngle(_angleY, Parameters.RotationYMinLimit, Parameters.RotationYMaxLimit);
    }

    private void ComputeCameraDistance() {
      // Get Zoom Value
      bool zoomButton = false;
      // Input.GetButton throws UnityException when the axis is not defined in the input settings,
      // so without it the button simply never zooms.
      try {
        zoomButton = Input.GetButton("Zoom Button");
      }catch (UnityException) {}
      // Positive scroll shortens the distance, which zooms in. Scroll 0.1 × ZoomSpeed 50 ×
      // deltaTime 0.02 removes 0.1 units.
      _camDistanceTo -= (Input.GetAxis("Mouse ScrollWheel") * Parameters.ZoomSpeed + (zoomButton ? Input.GetAxis("Mouse Y") : 0) * Parameters.ZoomAxisSpeed + Input.GetAxis("Vertical2") * Parameters.ZoomSpeed * 0.02f) * Time.deltaTime;
      // The pinch delta is per event and is not scaled by frame time.
      if (_scale2d) _camDistanceTo -= _scale2dDeltaScale * Parameters.TouchZoomSpeed;

      _camDistanceTo = Mathf.Clamp(_camDistanceTo, Parameters.ZoomMinimumDistance, Parameters.ZoomMaximumDistance);
    }

    private void ApplyTransform() {
      // Make the Camera look to the Target
      Quaternion rotation;
      if (Parameters.EnableRotation) {
        rotation = Quaternion.Euler(_angleY, _angleX, 0);

        // Rotation Damping
        if (Parameters.RotationDampingFactor != 0) {
          // With factor 15 and deltaTime 0.02, this covers 0.3 of the remaining angle each frame.
          // A factor of 0 snaps straight to the target rotation.
          _rotation = Quaternion.Slerp(_rotation, rotation, Parameters.RotationDampingFactor * Time.deltaTime);
        } else {
          _rotation = rotation;
        }
        // The target gets yaw only, so forward movement stays on the ground plane whatever the
        // camera's pitch.
        _target.rotation = Quaternion.Euler(0, _rotation.eulerAngles.y, 0);
        _navigation.CameraObject.transform.rotation = _rotation;
      }

      // Zoom Damping
      _navigation.CameraDistance = _camDistance = Mathf.Lerp(_camDistance, _camDistanceTo, Parameters.ZoomDampingFactor * Time.deltaTime);

      // Converts local input into world space: local +Z is the target's forward, so the Vertical
      // axis moves along the viewing direction.
      _moveDirectionWanted = _target.TransformDirection(_moveDirectionWanted);

      // Movement Damping
      if (Parameters.MoveDampingFactor != 0) {
        // A factor of 0 disables movement easing.
        _moveDirection = Vector3.Lerp(_moveDirection, _moveDirectionWanted, Parameters.MoveDampingFactor * Time.deltaTime);
      } else {
        _moveDirection = _moveDirectionWanted;
      }

      var position = _target.position + _moveDirection;

      // Clamping needs both bound transforms. Min and Max let them be given in either order, and
      // height is never clamped.
      if (Parameters.MoveFirstBound != null && Parameters.MoveSecondBound != null) {
        // Clamp Position to Bounds
        position.x = Mathf.Clamp(position.x, Mathf.Min(Parameters.MoveFirstBound.position.x, Parameters.MoveSecondBound.position.x), Mathf.Max(Parameters.MoveFirstBound.position.x, Parameters.MoveSecondBound.position.x));
        position.z = Mathf.Clamp(position.z, Mathf.Min(Parameters.MoveFirstBound.position.z, Parameters.MoveSecondBound.position.z), Mathf.Max(Parameters.MoveFirstBound.position.z, Parameters.MoveSecondBound.position.z));
      }

      // Assign the Target Position
      _target.position = position;

      // Set the position of the Camera on the distance
      _position = _target.position - _navigation.CameraObject.transform.forward * _camDistance;
      // Uses the camera's forward after this frame's rotation was set, keeping the target centred
      // at _camDistance. With rotation disabled, forward keeps its earlier value.
      _navigation.CameraObject.transform.position = _position;
    }

    /// <summary>
    /// Shifts the angle by 360 at most once before clamping: 200 becomes -160, and 500 becomes 140.
    /// </summary>
    private float ClampAngle(float angle, float min, float max) {
      if (angle < -180f) angle += 360f;
      if (angle > 180f) angle -= 360f;
      return Mathf.Clamp(angle, min, max);
    }

    /// <summary>
    /// Drops any touch gesture in progress when control is lost. The rotation case also releases
    /// the GUI focus taken by its handler.
    /// </summary>
    protected override void OnBecomeUnActive() {
      base.OnBecomeUnActive();
      if (_pan2d) {
        _pan2d = false;
        _pan2dDeltaPosition = Vector2.zero;
      }
      if (_scale2d) {
        _scale2d = false;
        _scale2dDeltaScale = 0f;
      }
      if (_rotate2d) {
        _rotate2d = false;
        _rotate2dDeltaRotation = 0f;
        _navigation.ControlGUIPriority.LeaveFocus();
      }
    }

    /// <summary>
    /// Object.Destroy runs at the end of the frame, so the save step further down can still read
    /// the target's transform.
    /// </summary>
    protected override void OnDisable() {
      // Restore camDistance
      if (_navigation != null) _navigation.CameraDistance = _savedCamDistance;

      // Destroy the temp Target for the camera
      if (_target != null) UnityEngine.Object.Destroy(_target.gameObject);

      // Removes Touch Gestures
      if (_rtsCamPan2DGesture != null) {
        if (_gestures != null) _gestures.Remove(_rtsCamPan2DGesture);
        _rtsCamPan2DGesture.StateChanged -= onPan2DStateChanged;
        UnityEngine.Object.Destroy(_rtsCamPan2DGesture);
        _rtsCamPan2DGesture = null;
      }
      if (_rtsCamScale2DGesture != null) {
        if (_gestures != null) _gestures.Remove(_rtsCamScale2DGesture);
        _rtsCamScale2DGesture.StateChanged -= onScale2DStateChanged;
        UnityEngine.Object.Destroy(_rtsCamScale2DGesture);
        _rtsCamScale2DGesture = null;
      }
      if (_rtsCamRotate2DGesture != null) {
        if (_gestures != null) _gestures.Remove(_rtsCamRotate2DGesture);
        _rtsCamRotate2DGesture.StateChanged -= onRotate2DStateChanged;
        UnityEngine.Object.Destroy(_rtsCamRotate2DGesture);
        _rtsCamRotate2DGesture = null;
      }

      // Snapshot of the current pose for the next OnEnable.
      if (Parameters.SavePosition) {
        _navigCamSaved = true;
        _rtsTargetSavedPos = _target.position;
        _rtsTargetSavedRot = _target.rotation;
        _rtsSavedPos = _navigation.CameraObject.transform.position;
        _rtsSavedRot = _navigation.CameraObject.transform.rotation;
        _rtsSavedDist = _camDistance;
      }

      base.OnDisable();
    }

    #endregion

    #region Events

    /// <summary>
    /// Records the pan delta for the next GlobalUpdate and clears the active flag when the gesture
    /// finishes.
    /// </summary>
    private void onPan2DStateChanged(object sender, GestureStateChangeEventArgs gestureStateChangeEventArgs) {
      if (!enabled || !_canControl.CanBeUse()) return;
      if (_target == null) return;

      switch (gestureStateChangeEventArgs.State) {
        case Gesture.GestureState.Began:
        case Gesture.GestureState.Changed:
          var pan2DGesture = sender as Pan2DGesture;
          _pan2d = true;
          _pan2dDeltaPosition = pan2DGesture.DeltaPosition;
          break;
        case Gesture.GestureState.Ended:
        case Gesture.GestureState.Failed:
        case Gesture.GestureState.Cancelled:
          _pan2d = false;
          break;
      }
    }

    /// <summary>
    /// Records the scale delta for ComputeCameraDistance and clears the active flag when the pinch
    /// finishes.
    /// </summary>
    private void onScale2DStateChanged(object sender, GestureStateChangeEventArgs gestureStateChangeEventArgs) {
      if (!enabled || !_canControl.CanBeUse()) return;
      if (_target == null) return;

      switch (gestureStateChangeEventArgs.State) {
        case Gesture.GestureState.Began:
        case Gesture.GestureState.Changed:
          var scale2DGesture = sender as Scale2DGesture;
          _scale2d = true;
          _scale2dDeltaScale = scale2DGesture.DeltaScale;
          break;
        case Gesture.GestureState.Ended:
        case Gesture.GestureState.Failed:
        case Gesture.GestureState.Cancelled:
          _scale2d = false;
          break;
      }
    }

    private void onRotate2DStateChanged(object sender, GestureStateChangeEventArgs gestureStateChangeEventArgs) {
      if (!enabled || !_canControl.CanBeUse()) return;
      if (_target == null) return;

      switch (gestureStateChangeEventArgs.State) {
        case Gesture.GestureState.Began:
        case Gesture.GestureState.Changed:
          // GUI focus is requested on every Began or Changed event and is released when the
          // gesture finishes.
          _navigation.ControlGUIPriority.TryTakeFocus();
          var rotate2DGesture = sender as Rotate2DGesture;
          _rotate2d = true;
          _rotate2dDeltaRotation = rotate2DGesture.DeltaRotation;
          break;
        case Gesture.GestureState.Ended:
        case Gesture.GestureState.Failed:
        case Gesture.GestureState.Cancelled:
          _rotate2d = false;
          _navigation.ControlGUIPriority.LeaveFocus();
          break;
      }
    }

    #endregion
  }
}
