/*
 * Selects and switches the navigation controllers and navigation camera components on this
 * GameObject, on top of the Navigation base behaviour. Start finds or creates the render camera
 * and can snap the object to the ground. It then builds a TouchScript camera that renders nothing
 * and collects every NavigationController and NavigationCamera component into name-keyed
 * dictionaries, all disabled. Finally it applies every setting once with forced initialisation.
 * Each public setting has a private _prev copy, and Update compares the two every frame and
 * reapplies only what changed, so fields edited in the inspector or by other scripts switch modes
 * live. Every switch disables the previous main controller or camera before enabling the new one,
 * so these methods leave at most one main controller and one main camera enabled.
 */
using UnityEngine;
using System.Collections.Generic;
using Landenor.Helpers;
using DesignPatterns = Landenor.Helpers.DesignPatterns;

using TouchScript;
using TouchScript.Behaviors;
using TouchScript.Layers;

namespace Landenor.Navigation
{
	/// <summary>
	/// Uses many base-class members such as CameraObject, _controller, _cameraYOffset and
	/// DebugTraces, and calls the base Start and Update only after its own setup and per-frame
	/// setting checks.
	/// </summary>
	public class NavigationManager : Navigation
	{
		/// <summary>
		/// ControlMode picks the main controller: WALK enables the component keyed
		/// NavigationController_Walk, LOOK enables NavigationController_Look and sets LockMovement,
		/// and NONE enables no main controller.
		/// </summary>
		[System.Serializable]
		public enum ControlMode
		{
			NONE = 0,
			LOOK = 1,
			WALK = 2
		}
	
		/// <summary>
		/// Every value except ISLAND is matched to a NavigationCamera component by type name in
		/// SetCameraMode and SetCameraTarget; ISLAND has no case there, so selecting it leaves no
		/// navigation camera enabled.
		/// </summary>
		[System.Serializable]
		public enum CameraMode
		{
			// Fix eyes of view, ideal for first person game like shooter
			FIRST_PERSON = 0,
			// Arm length camera with auto adjust on collision
            THIRD_PERSON = 1,
			  // Special zoom (double tap is a special case for mobile touch screen, as the zoom is interpolate to the target point hit by a raycast)
			ORBIT = 2,
			// A bit like isometric camera or helico RTS in FPS 
			HELICO_RTS = 3,
			// This mode use a main camera without any special behaviour, usefull if you need to use directional pad and click to go together for example ...
			NONE = 4,
			// No navigation camera: the caller drives the camera itself (IslandViewer)
			ISLAND = 5
		}
		
		/// <summary>
		/// Checked every frame by SetControlMode; changing it at run time disables all controllers
		/// and rebuilds them for the new mode.
		/// </summary>
		public ControlMode CurrentControlMode = ControlMode.WALK;
		// see comments for CameraMode Dictionnary
	
		public bool InitOnGround = false;
		
		/// <summary>
		/// Each _prev field holds the value last applied, and a mismatch with its public twin
		/// triggers the matching Set method in Update. _prevControlMode starts as NONE and
		/// _prevCameraMode as FIRST_PERSON (enum value 0), but Start forces the first application,
		/// so these starting values do not decide the initial state.
		/// </summary>
		private ControlMode _prevControlMode;
		private CameraMode _prevCameraMode;
		public CameraMode CurrentCameraMode;	
		
		private Transform _prevForcedTarget = null;
		/// <summary>
		/// When ForcedTarget or ForcedViewPos is non-null, SetCameraTarget swaps the mode camera
		/// for the NavigationCamera_FixedTransform component; clearing both restores the camera of
		/// CurrentCameraMode.
		/// </summary>
		public Transform ForcedTarget = null;
		
		private Transform _prevForcedViewPos = null;
		public Transform ForcedViewPos = null;

		private bool _prevUseDirectionalPad = false;
		/// <summary>
		/// Forced back to false on every call when the matching controller component is absent, so
		/// setting it then has no effect; UseTouchPad and UseClicToGo follow the same rule.
		/// </summary>
		public bool UseDirectionalPad = false;
		private bool _prevUseTouchPad = false;
		public bool UseTouchPad = false;
		private bool _prevClicToGo = false;
		public bool UseClicToGo = false;
		
		private NavigationPath _prevPath = null;
		/// <summary>
		/// A non-null path enables the NavigationController_Path component and null disables it;
		/// the field is reset to null whenever that component is missing.
		/// </summary>
		public NavigationPath Path = null;
		
		private Transform _prevTransitionTarget = null;
		/// <summary>
		/// Same rule as Path, driving the NavigationController_Transition component.
		/// </summary>
		public Transform TransitionTarget = null;
		
		// management of smooth speed
		private float _prevSmoothLevelMove          = 0f;
		/// <summary>
		/// 0 turns smoothing off; any other value is mapped to a damping between 25 and 1 in
		/// SetSmoothLevelMove, with higher levels giving lower damping values.
		/// </summary>
		public  float SmoothLevelMove               = 0f;
		public  float SmoothLevelRotate             = 10f;
		private float _prevSmoothLevelRotate		= 0f;
		// management of height camera
		public  float CameraHeight          = 1.8f;
		private float _prevCameraHeight     = 0.0f;
		// management of rotation with a restricted view (no look at the sky, no look under the feet)
		private bool _prevLockVerticalLook = false;
		
		/// <summary>
		/// True only during Start, so the missing-controller messages from SetDirPad, SetTouchPad,
		/// SetClicToGo, SetPath and SetTransition are logged on that first pass instead of every
		/// frame.
		/// </summary>
		private bool _firstTime = true;

		// List of navigation controller instances attach to the object
		private Dictionary<string, NavigationController> _navigControllers;
		// Navigation controller instances corresponding to the current controlling mode
		private NavigationController _mainController;
		// Navigation controller instances for the directional pad
		private NavigationController _dirPadController;
		// Navigation controller instances for the touch pad
		private NavigationController _touchPadController;
		// Navigation controller instances for click to go
		private NavigationController _clicToGoController;
		// Navigation controller instances for path navigation
		private NavigationController _bezierPathController;
		// Navigation controller instances for transition navigation
		private NavigationController _transitionController;
		// as the look movement and the walk movement can share the same navigation controller, special boolean to lock the walk movement while using the look controller
		private bool _lockMovement = false;

		// List of navigation camera instances attach to the object
		private Dictionary<string, NavigationCamera> _navigCameras;
		// Navigation camera instances corresponding to the current camera mode
		private NavigationCamera _mainCamera; 

		/// <summary>
		/// Delegates to the scene-only singleton helper from Landenor.Helpers; DestroyInstance
		/// releases the instance through the same helper.
		/// </summary>
		public static NavigationManager Instance
		{
			get
			{
				return DesignPatterns.SingletonSceneOnlyGameObjectWithComponent<NavigationManager>.Instance;
			}
		}

		public static void DestroyInstance()
		{
			DesignPatterns.SingletonSceneOnlyGameObjectWithComponent<NavigationManager>.DestroyInstance();
		}

		/// <summary>
		/// Returns the live dictionary, keyed by component type name without the
		/// Landenor.Navigation. prefix; it stays null until Start has run SetupNavigControllers.
		/// </summary>
		public Dictionary<string, NavigationController> NavigControllers
		{
			get { return _navigControllers; }
		}

		/// <summary>
		/// Null before Start, in NONE mode, and whenever the component for the current mode is
		/// missing.
		/// </summary>
		public NavigationController MainController
		{
			get { return _mainController; }
		}

		/// <summary>
		/// These optional controllers are found once in SetupNavigControllers and stay null if
		/// their component is absent from this GameObject.
		/// </summary>
		public NavigationController DirPadController
		{
			get { return _dirPadController; }
		}
		public NavigationController TouchPadController
		{
			get { return _touchPadController; }
		}
		public NavigationController ClicToGoController
		{
			get { return _clicToGoController; }
		}
		public NavigationController BezierPathController
		{
			get { return _bezierPathController; }
		}
		public NavigationController TransitionController
		{
			get { return _transitionController; }
		}

		/// <summary>
		/// True only in LOOK mode, so controllers that serve both look and walk can suppress
		/// movement.
		/// </summary>
		public bool LockMovement
		{
			get { return _lockMovement; }
		}

		/// <summary>
		/// Same keying and lifetime as NavigControllers, for NavigationCamera components.
		/// </summary>
		public Dictionary<string, NavigationCamera> NavigCameras
		{
			get { return _navigCameras; }
		}

		/// <summary>
		/// Null before Start, in ISLAND mode, and when the camera for the active mode or forced
		/// view is missing.
		/// </summary>
		public NavigationCamera MainCamera
		{
			get { return _mainCamera; }
		}


		protected override void Start ()
		{
			//Called before NavigationController and NavigationCamera instances
			SetupCamera();
			//Called before NavigationController and NavigationCamera instances
			SetupNavigation();
			//Must be called before NavigationController instances
			SetupTouchCamera();
			//Setup controllers accessible for this script
			SetupNavigControllers();
			//Setup cameras accessible for this script
			SetupNavigCameras();
			
			// Force config
			SetControlMode(true);
			SetCameraMode(true);
			// Passed false, so at start it acts only when ForcedTarget or ForcedViewPos was
			// already set; otherwise the camera chosen by SetCameraMode just above stays in place.
			SetCameraTarget(false);
			SetSmoothLevelMove(true);
			SetSmoothLevelRotate(true);
			SetCameraHeight(true);
			SetLockVerticalLook(true);
			SetPath(true);
			SetTransition(true);
			
			// Cleared only after all the forced Set calls, so their missing-controller messages
			// appear during this first pass only.
			_firstTime = false;
			
			// The base Start runs once every controller and camera component has been configured.
			base.Start();
		}
		
		/// <summary>
		/// An explicitly assigned CameraObject is kept. Otherwise CameraName is looked up with
		/// GameObject.Find, or, with no name, the first Camera in the scene is used. If either
		/// lookup finds nothing, a new NavigCamera object is created with Camera, GUILayer,
		/// FlareLayer and AudioListener components.
		/// </summary>
		private void SetupCamera()
		{
			if(CameraObject == null)
            {
				if(!string.IsNullOrEmpty(CameraName))
            	{
                	GameObject cam = GameObject.Find(CameraName);
                	if(cam != null)
					{
						CameraObject = cam;
					}
					else
					{
						GameObject createdCamera = new GameObject("NavigCamera");
						Camera createdCameraComponent = createdCamera.AddComponent("Camera") as Camera;
						createdCamera.AddComponent("GUILayer");
						createdCamera.AddComponent("FlareLayer");
						createdCamera.AddComponent("AudioListener");
					
						CameraObject = createdCameraComponent.gameObject;
						
						if(DebugTraces)
						{
							Trace.Log("Navigation", "[NavigationManager] SetupCamera(): Navigation automatically create '" +
												        CameraObject.name + "' as navigation camera, because it was not manually set and there is no camera in the scene.");
						}
					}
            	}
				else
				{
					Camera[] cams = (Camera[])GameObject.FindObjectsOfType(typeof(Camera));
					if(cams.Length > 0)
					{
						CameraObject = cams[0].gameObject;
						
						if(DebugTraces)
						{
							Trace.Log("Navigation", "[NavigationManager] SetupCamera(): Navigation automatically set '" +
												        cams[0].name + "' as navigation camera, because it was not manually set.");
						}
					}
					
					if(CameraObject == null)
					{
						GameObject createdCamera = new GameObject("NavigCamera");
						Camera createdCameraComponent = createdCamera.AddComponent("Camera") as Camera;
						createdCamera.AddComponent("GUILayer");
						createdCamera.AddComponent("FlareLayer");
						createdCamera.AddComponent("AudioListener");
					
						CameraObject = createdCameraComponent.gameObject;
						
						if(DebugTraces)
						{
							Trace.Log("Navigation", "[NavigationManager] SetupCamera(): Navigation automatically create '" +
												        CameraObject.name + "' as navigation camera, because it was not manually set and there is no camera in the scene.");
						}
					}
				}
			}
			
			// GetComponentInChildren lets the Camera component sit either on CameraObject itself
			// or on one of its children.
			Camera = CameraObject.GetComponentInChildren<Camera>();
				
			// Offset from the controller's pivot to eye level, so CameraHeight is measured from
			// the bottom of the controller volume. Example: CameraHeight 1.8, height 2 and
			// center.y 0 give 1.8 - (1 - 0) = 0.8; the bottom sits at the pivot minus 1, so an eye
			// at the pivot plus 0.8 is 1.8 above it.
			_cameraYOffset = CameraHeight - ((_controller.height / 2.0f) - _controller.center.y);
		}

		private void SetupNavigation()
		{
			// Control Center
			//------------------
			if(CameraObject != null)
			{
				// Copies only this object's yaw to the camera, so any pitch or roll on this object
				// is not carried over at start.
				CameraObject.transform.localRotation = Quaternion.Euler(new Vector3(0, base.transform.localEulerAngles.y, 0));
				// Retrieve original rotation
				_originalRotation = base.transform.localRotation;
				
				if(InitOnGround)
				{
					// Don t allow RayCast to collide with the navigation controller
					int prevLayer = base.gameObject.layer;
					// This object sits on the built-in Ignore Raycast layer for the length of the
					// cast, so the downward ray from one unit above the pivot does not stop on its
					// own collider; the old layer is restored right after.
					base.gameObject.layer = LayerMask.NameToLayer("Ignore Raycast");

					RaycastHit hit;
					// Ignore Controller
					if(Physics.Raycast((base.transform.position + new Vector3(0, 1f, 0)), -Vector3.up, out hit))
					{
						// Places the bottom of the controller volume RayCastThreshold above the
						// hit. Example: ground at y 0, height 2, center.y 0 and threshold 0.1 give
						// a pivot at y 1.1, with the bottom at 0.1. If the ray hits nothing, the
						// position is left unchanged.
						base.transform.position = hit.point + new Vector3(0.0f, _controller.height * 0.5f - _controller.center.y + RayCastThreshold, 0.0f);
					}

					base.gameObject.layer = prevLayer;
				}
				
				// Done after the ground snap, so the camera starts at eye height above the final
				// position.
				CameraObject.transform.position = base.transform.position + new Vector3(0, CameraYOffset, 0);
			}
		}
		
		/// <summary>
		/// Builds a camera that draws nothing (culling mask 0, depth-only clear), placed far from
		/// the scene at x 10000. A TouchScript CameraLayer named Navigation and a full-screen
		/// background target are added to it as the input surface for navigation gestures.
		/// </summary>
		private void SetupTouchCamera()
		{
			GameObject goInvisCam = new GameObject("NavigTouchCamera");
			// Made a sibling of this object rather than a child, so it does not follow this
			// object's movement.
			goInvisCam.transform.parent = this.transform.parent;
            goInvisCam.transform.position = new Vector3(10000, 0, 0);
			
			_touchCamera = goInvisCam.AddComponent<Camera>();
			_touchCamera.clearFlags = CameraClearFlags.Depth;
			_touchCamera.cullingMask = 0;
			
			CameraLayer layer = _touchCamera.gameObject.AddComponent<CameraLayer>();
			layer.Name = "Navigation";
			if(TouchManager.Instance != null)
			{
				int index = TouchManager.Instance.Layers.IndexOf(layer);
				// Moves the new layer to the end of TouchManager's layer list, behind every
				// existing layer; this step is skipped when no TouchManager exists.
				TouchManager.Instance.ChangeLayerIndex(index, TouchManager.Instance.Layers.Count-1);
			}
	        FullscreenTarget background = _touchCamera.gameObject.AddComponent<FullscreenTarget>();
			background.Type = FullscreenTarget.TargetType.Background;
			
			if(DebugTraces)
			{
				Trace.Log("Navigation", "[NavigationManager] SetupTouchCamera(): Create a camera and a fullscreen background target to handle TouchScript gestures.");
			}
		}

		/// <summary>
		/// Collects every NavigationController on this GameObject, disables each one, and stores it
		/// under its type name; five of those names are also cached in dedicated fields.
		/// Dictionary.Add throws if two components of the same type are present.
		/// </summary>
		private void SetupNavigControllers()
		{
			if(_navigControllers == null)
			{
				_navigControllers = new Dictionary<string, NavigationController>();
			}
			
			// Populate list of available navigation controllers
			NavigationController[] controllers = this.gameObject.GetComponents<NavigationController>();
			foreach(NavigationController controller in controllers)
			{
				if(controller != null)
				{
					// Initially all controllers are deactivated
					controller.enabled = false;
					
					// Example: a component of type Landenor.Navigation.NavigationController_Walk
					// is stored as NavigationController_Walk, the key SetControlMode looks up; a
					// type from another namespace keeps its full name and matches none of the
					// keys.
					string controllerName = controller.GetType().ToString().Replace("Landenor.Navigation.", "");
					_navigControllers.Add(controllerName, controller);
					
					// Walk and Look get no cached field here; they are reached only through the
					// dictionary when a control mode selects them.
					switch(controllerName)
					{
						case "NavigationController_DirPad":
						_dirPadController = controller;
						break;
						
					case "NavigationController_TouchPad":
						_touchPadController = controller;
						break;
						
					case "NavigationController_ClickToGo":
						_clicToGoController = controller;
						break;
						
					case "NavigationController_Path":
						_bezierPathController = controller;
						break;
						
					case "NavigationController_Transition":
						_transitionController = controller;
						break;
					}
				}
			}
		}
		
		/// <summary>
		/// Same collection and keying as SetupNavigControllers, for NavigationCamera components;
		/// cameras get no dedicated fields and are looked up by name in SetCameraMode,
		/// SetCameraTarget and CheckOrbitCamTarget.
		/// </summary>
		private void SetupNavigCameras()
		{
			if(_navigCameras == null)
			{
				_navigCameras = new Dictionary<string, NavigationCamera>();
			}
			
			// Populate list of available navigation cameras
			NavigationCamera[] cameras = this.gameObject.GetComponents<NavigationCamera>();
			foreach(NavigationCamera camera in cameras)
			{
				if(camera != null)
				{
					// Initially all cameras are deactivated
					camera.enabled = false;
					
					string cameraName = camera.GetType().ToString().Replace("Landenor.Navigation.", "");
					_navigCameras.Add(cameraName, camera);
				}
			}
		}

		/// <summary>
		/// When the navigation priority check fails, the whole frame is skipped, including
		/// base.Update, so setting changes wait until it passes again.
		/// </summary>
		protected override void Update ()
		{
			if(!_navigationPriority.CanBeUse())
			{
				return;
			}
			
			// To avoid combo-boxes interferences between multiple NavigationManager instances
			SetControlMode(false);
			SetCameraMode(false);
			SetCameraTarget(false);
			SetDirPad(false);
			SetTouchPad(false);
			SetClicToGo(false);
			SetSmoothLevelMove(false);
			SetSmoothLevelRotate(false);
			SetCameraHeight(false);
			SetLockVerticalLook(false);
			SetPath(false);
			SetTransition(false);
			
			base.Update();
		}
			
		/// <summary>
		/// ClearControllers disables the old main controller and every optional one. The new mode's
		/// controller is then looked up by name and enabled, and the optional controllers are
		/// forced back to their flag values. If the mode's component is missing, the main
		/// controller stays null and only a debug trace records it.
		/// </summary>
		private void SetControlMode(bool forceInit)
		{
			if(_prevControlMode != CurrentControlMode || forceInit)
			{
				ClearControllers();
				
				if(DebugTraces)
				{
					Trace.Log("Navigation", "[NavigationManager] SetControlMode(): Change control mode to : " + CurrentControlMode.ToString());
				}
			
				switch(CurrentControlMode)
				{
				// NONE leaves the main controller null and movement unlocked.
				case ControlMode.NONE:
					_lockMovement = false;
					break;
					
				case ControlMode.WALK:
					_lockMovement = false;
					
					if(_navigControllers.ContainsKey("NavigationController_Walk"))
					{
						if(DebugTraces)
						{
							Trace.Log("Navigation", "[NavigationManager] SetControlMode(): Set walk controller, movement is enabled.");
						}
						
						_mainController = _navigControllers["NavigationController_Walk"];
						_mainController.enabled = true;
					}
					else if(DebugTraces)
					{
	                    Trace.Log("Navigation", "[NavigationManager] SetControlMode(): Failed setting walk controller, because the correct controller was not found !");
					}
					break;
					
				// LOOK locks movement even when NavigationController_Look is missing.
				case ControlMode.LOOK:
					_lockMovement = true;
					
					if(_navigControllers.ContainsKey("NavigationController_Look"))
					{
						if(DebugTraces)
						{
							Trace.Log("Navigation", "[NavigationManager] SetControlMode(): Set look controller, movement is disabled.");
						}
						
						_mainController = _navigControllers["NavigationController_Look"];
						_mainController.enabled = true;
					}
					else if(DebugTraces)
					{
	                    Trace.Log("Navigation", "[NavigationManager] SetControlMode(): Failed setting look controller, because the correct controller was not found !");
					}
					break;
				}
				
				// Restore after camera mode is set
				SetDirPad(true);
				SetTouchPad(true);
				SetClicToGo(true);
				SetPath(true);
				SetTransition(true);
				
				_prevControlMode = CurrentControlMode;
			}
		}
		
		/// <summary>
		/// Being public, it can also be called from other scripts with forceInit true to reapply
		/// the current mode. CheckOrbitCamTarget may rewrite CurrentCameraMode before the switch
		/// reads it, and _prevCameraMode is updated only at the end, so the fallback still sees the
		/// old mode.
		/// </summary>
		public void SetCameraMode(bool forceInit)
		{
			if(_prevCameraMode != CurrentCameraMode || forceInit)
			{
				if(_mainCamera != null)
				{
					_mainCamera.enabled = false;
					_mainCamera = null;
				}

				if(DebugTraces)
				{
					Trace.Log("Navigation", "[NavigationManager] SetCameraMode(): Change camera mode to : " + CurrentCameraMode.ToString());
				}
				
				// if camera target dynamically change, orbit mode can translate on first person
				CheckOrbitCamTarget();
				
				// ISLAND, and any value without a case, leaves _mainCamera null.
				switch(CurrentCameraMode)
				{
				case CameraMode.FIRST_PERSON:
					if(_navigCameras.ContainsKey("NavigationCamera_FirstPerson"))
					{
						if(DebugTraces)
						{
							Trace.Log("Navigation", "[NavigationManager] SetCameraMode(): Set First-Person camera.");
						}
						
						_mainCamera = _navigCameras["NavigationCamera_FirstPerson"];
						_mainCamera.enabled = true;
					}
					else if(DebugTraces)
					{
	                    Trace.Log("Navigation", "[NavigationManager] SetCameraMode(): Failed setting First-Person camera, because the correct NavigationCamera instance was not found !");
					}
					break;
					
				case CameraMode.THIRD_PERSON:
					if(_navigCameras.ContainsKey("NavigationCamera_ThirdPerson"))
					{
						if(DebugTraces)
						{
							Trace.Log("Navigation", "[NavigationManager] SetCameraMode(): Set Third-Person camera.");
						}
						
						_mainCamera = _navigCameras["NavigationCamera_ThirdPerson"];
						_mainCamera.enabled = true;
					}
					else if(DebugTraces)
					{
	                    Trace.Log("Navigation", "[NavigationManager] SetCameraMode(): Failed setting Third-Person camera, because the correct NavigationCamera instance was not found !");
					}
					break;
					
				case CameraMode.ORBIT:
					if(_navigCameras.ContainsKey("NavigationCamera_Orbit"))
					{
						if(DebugTraces)
						{
							Trace.Log("Navigation", "[NavigationManager] SetCameraMode(): Set Orbit camera.");
						}
						
						_mainCamera = _navigCameras["NavigationCamera_Orbit"];
						_mainCamera.enabled = true;
					}
					else if(DebugTraces)
					{
	                    Trace.Log("Navigation", "[NavigationManager] SetCameraMode(): Failed setting Orbit camera, because the correct NavigationCamera instance was not found !");
					}
					break;
						
				case CameraMode.HELICO_RTS:
					if(_navigCameras.ContainsKey("NavigationCamera_RTS"))
					{
						if(DebugTraces)
						{
							Trace.Log("Navigation", "[NavigationManager] SetCameraMode(): Set Helico-style/RTS camera.");
						}

						_mainCamera = _navigCameras["NavigationCamera_RTS"];
                        _mainCamera.enabled = true;
					}
					else if(DebugTraces)
					{
	                    Trace.Log("Navigation", "[NavigationManager] SetCameraMode(): Failed setting Helico-style/RTS camera, because the correct NavigationCamera instance was not found !");
					}
					break;
						
				case CameraMode.NONE:
					if(_navigCameras.ContainsKey("NavigationCamera_None"))
					{
						if(DebugTraces)
						{
							Trace.Log("Navigation", "[NavigationManager] SetCameraMode(): Set camera to mode None.");
						}

				    	_mainCamera = _navigCameras["NavigationCamera_None"];
                        _mainCamera.enabled = true;
					}
					else if(DebugTraces)
					{
	                    Trace.Log("Navigation", "[NavigationManager] SetCameraMode(): Failed setting NoneMode camera, because the correct NavigationCamera instance was not found !");
					}
					break;
				}
				
				_prevCameraMode = CurrentCameraMode;
			}
		}
		
		/// <summary>
		/// Acts when either forced transform changes. If either is set, the fixed-transform camera
		/// replaces the current one; if both are null, the camera of CurrentCameraMode is enabled
		/// again through the same lookup as SetCameraMode. A missing component leaves _mainCamera
		/// null.
		/// </summary>
		private void SetCameraTarget(bool forceInit)
		{
			if(_prevForcedTarget != ForcedTarget || _prevForcedViewPos != ForcedViewPos || forceInit)
			{
				if(DebugTraces)
				{
					Trace.Log("Navigation", "[NavigationManager] SetCameraTarget() begin");
				}
				if(_mainCamera != null)
				{
					_mainCamera.enabled = false;
					_mainCamera = null;
				}
				
				if(ForcedTarget != null || ForcedViewPos != null)
				{
					if(_navigCameras.ContainsKey("NavigationCamera_FixedTransform"))
					{
						if(DebugTraces)
						{
							Trace.Log("Navigation", "[NavigationManager] SetCameraTarget(): Force camera POV, forced target obj = " +
								(ForcedTarget != null ? ForcedTarget.name : "NONE") + ", forced view position obj = " + (ForcedViewPos != null ? ForcedViewPos.name : "NONE") + ".");
						}
					
						_mainCamera = _navigCameras["NavigationCamera_FixedTransform"];
						_mainCamera.enabled = true;
					}
					else if(DebugTraces)
					{
						Trace.Log("Navigation", "[NavigationManager] SetCameraTarget(): Failed forcing camera POV, because the correct NavigationCamera instance was not found !");
					}
				}
				else
				{
					// Repeats the orbit check, so returning from a forced view to ORBIT with no
					// orbit target falls back the same way it does in SetCameraMode.
					CheckOrbitCamTarget();
					
					switch(CurrentCameraMode)
					{
						case CameraMode.FIRST_PERSON:
						{
							if(_navigCameras.ContainsKey("NavigationCamera_FirstPerson"))
							{
	                            if(DebugTraces)
								{
									Trace.Log("Navigation", "[NavigationManager] SetCameraTarget(): Set First-Person camera.");
								}
							
								_mainCamera = _navigCameras["NavigationCamera_FirstPerson"];
	                        	_mainCamera.enabled = true;
							}
							else if(DebugTraces)
							{
								Trace.Log("Navigation", "[NavigationManager] SetCameraTarget(): Failed setting First-Person camera, because the correct NavigationCamera instance was not found !");
							}
						}
						break;
	
						case CameraMode.THIRD_PERSON:
						{
							if(_navigCameras.ContainsKey("NavigationCamera_ThirdPerson"))
							{
	                            if(DebugTraces)
								{
									Trace.Log("Navigation", "[NavigationManager] SetCameraTarget(): Set Third-Person camera.");
								}
							
								_mainCamera = _navigCameras["NavigationCamera_ThirdPerson"];
	                        	_mainCamera.enabled = true;
							}
							else if(DebugTraces)
							{
								Trace.Log("Navigation", "[NavigationManager] SetCameraTarget(): Failed setting Third-Person camera, because the correct NavigationCamera instance was not found !");
							}
						}
						break;
						
						case CameraMode.ORBIT:
						{
							if(_navigCameras.ContainsKey("NavigationCamera_Orbit"))
							{
	                            if(DebugTraces)
								{
									Trace.Log("Navigation", "[NavigationManager] SetCameraTarget(): Set Orbit camera.");
								}
							
								_mainCamera = _navigCameras["NavigationCamera_Orbit"];
	                        	_mainCamera.enabled = true;
							}
							else if(DebugTraces)
							{
								Trace.Log("Navigation", "[NavigationManager] SetCameraTarget(): Failed setting Orbit camera, because the correct NavigationCamera instance was not found !");
							}
						}
						break;
							
						case CameraMode.HELICO_RTS:
						{
							if(_navigCameras.ContainsKey("NavigationCamera_RTS"))
							{
	                            if(DebugTraces)
								{
									Trace.Log("Navigation", "[NavigationManager] SetCameraTarget(): Set Helico-style/RTS camera.");
								}

								_mainCamera = _navigCameras["NavigationCamera_RTS"];
	                        	_mainCamera.enabled = true;
							}
							else if(DebugTraces)
							{
								Trace.Log("Navigation", "[NavigationManager] SetCameraTarget(): Failed setting Helico-style/RTS camera, because the correct NavigationCamera instance was not found !");
							}
						}
						break;
							
						case CameraMode.NONE:
						{
							if(_navigCameras.ContainsKey("NavigationCamera_None"))
							{
								if(DebugTraces)
								{
									Trace.Log("Navigation", "[NavigationManager] SetCameraTarget(): Set camera to mode None.");
								}

								_mainCamera = _navigCameras["NavigationCamera_None"];
								_mainCamera.enabled = true;
							}
							else if(DebugTraces)
							{
								Trace.Log("Navigation", "[NavigationManager] SetCameraTarget(): Failed setting NoneMode camera, because the correct NavigationCamera instance was not found !");
							}
						}
						break;
					}
				}
				
				_prevForcedTarget = ForcedTarget;
				_prevForcedViewPos = ForcedViewPos;
			}
		}
		
		/// <summary>
		/// Vetoes ORBIT when the orbit camera has no Target by rewriting CurrentCameraMode.
		/// Example: switching from THIRD_PERSON to ORBIT with no target restores THIRD_PERSON,
		/// while a previously applied ORBIT drops to FIRST_PERSON instead. Nothing happens if the
		/// orbit component is missing.
		/// </summary>
		private void CheckOrbitCamTarget()
		{
			if(CurrentCameraMode == CameraMode.ORBIT)
			{
				if(_navigCameras.ContainsKey("NavigationCamera_Orbit"))
				{
					NavigationCamera_Orbit orbitCam = (NavigationCamera_Orbit)_navigCameras["NavigationCamera_Orbit"];
					if(orbitCam.Parameters.Target == null)
					{
						if(_prevCameraMode == CameraMode.ORBIT)
						{
							CurrentCameraMode = CameraMode.FIRST_PERSON;
						}
						else
						{
							CurrentCameraMode = _prevCameraMode;
						}
						
						if(DebugTraces)
						{
							Trace.Log("Navigation", "[NavigationManager] CheckOrbitCamTarget(): Orbit camera cannot be set, because the Target is null ! Reset camera mode to : " + CurrentCameraMode.ToString());
						}
					}
				}
			}
		}
		
		/// <summary>
		/// Turning the lock on resets the vertical look angle to 0, so the view is levelled at
		/// once; turning it off leaves the angle as it is.
		/// </summary>
		private void SetLockVerticalLook(bool forceInit)
		{
			if(_prevLockVerticalLook != LockVerticalLook || forceInit)
			{
				if(LockVerticalLook)
				{
					// Reset so the player doesn't prolongue looking up or down
					_rotationY = 0;
				}
				
				_prevLockVerticalLook = LockVerticalLook;
			}
		}
		
		/// <summary>
		/// With the controller missing, the flag is forced false on every call and the message is
		/// logged only during Start. Otherwise the controller's enabled state follows
		/// UseDirectionalPad whenever the flag changes or SetControlMode forces a call.
		/// </summary>
		private void SetDirPad(bool forceInit)
		{
			if(_dirPadController == null)
			{
	            UseDirectionalPad = false;
				
				if(_firstTime && DebugTraces)
				{
					Trace.Log("Navigation", "[NavigationManager] SetDirPad(): Cannot use directional pad, because the correct controller was not found !");
				}
			}
			
			if(_prevUseDirectionalPad != UseDirectionalPad || forceInit)
			{
				if(_dirPadController != null)
				{
					_dirPadController.enabled = UseDirectionalPad;
					
					if(DebugTraces)
					{
						Trace.Log("Navigation", "[NavigationManager] SetDirPad(): " + (UseDirectionalPad ? "Enable" : "Disable") + " directional pad.");
					}
				}
				
				_prevUseDirectionalPad = UseDirectionalPad;
			}
		}
		
		/// <summary>
		/// Same pattern as SetDirPad, for the touch pad controller and UseTouchPad.
		/// </summary>
		private void SetTouchPad(bool forceInit)
		{
			if(_touchPadController == null)
			{
	            UseTouchPad = false;
				
				if(_firstTime && DebugTraces)
				{
					Trace.Log("Navigation", "[NavigationManager] SetTouchPad(): Cannot use iOS/Android touch pad, because the correct controller was not found !");
				}
			}
			if(_prevUseTouchPad != UseTouchPad || forceInit)
			{
				if(_touchPadController != null)
				{
					_touchPadController.enabled = UseTouchPad;
					
					if(DebugTraces)
					{
						Trace.Log("Navigation", "[NavigationManager] SetTouchPad(): " + (UseTouchPad ? "Enable" : "Disable") + " iOS/Android touch pad.");
					}
				}
				
				_prevUseTouchPad = UseTouchPad;
			}
		}
		
		/// <summary>
		/// Same pattern as SetDirPad, for the click-to-go controller and UseClicToGo.
		/// </summary>
		private void SetClicToGo(bool forceInit)
		{
			if(_clicToGoController == null)
			{
	            UseClicToGo = false;
				
				if(_firstTime && DebugTraces)
				{
					Trace.Log("Navigation", "[NavigationManager] SetClicToGo(): Cannot use click to go, because the correct controller was not found !");
				}
			}
			if(_prevClicToGo != UseClicToGo || forceInit)
			{
				if(_clicToGoController != null)
				{
					_clicToGoController.enabled = UseClicToGo;
					
					if(DebugTraces)
					{
						Trace.Log("Navigation", "[NavigationManager] SetClicToGo(): " + (UseClicToGo ? "Enable" : "Disable") + " click to go controller.");
					}
				}
				
				_prevClicToGo = UseClicToGo;
			}
		}
		
		/// <summary>
		/// The path controller is enabled exactly while Path is non-null, and without the
		/// controller Path is cleared on every call. Example: assigning a path enables the
		/// controller on the next Update; DestroyPath then sets it to null, and the following
		/// Update disables it and logs End.
		/// </summary>
		private void SetPath(bool forceInit)
		{
			if(_bezierPathController == null)
			{
	            Path = null;
				
				if(_firstTime && DebugTraces)
				{
					Trace.Log("Navigation", "[NavigationManager] SetPath(): Cannot use Bezier path, because the correct controller was not found !");
				}
			}
			if(_prevPath != Path || forceInit)
			{
				if(_bezierPathController != null)
				{
					_bezierPathController.enabled = (Path != null);
					
					if(DebugTraces)
					{
						Trace.Log("Navigation", "[NavigationManager] SetPath(): " + (Path != null ? "Start" : "End") + " Bezier path" + (Path != null ? ", path obj = " + Path.gameObject.name + "." : "."));
					}
				}
				
				_prevPath = Path;
			}
		}

		/// <summary>
		/// Only clears the field; the next SetPath call from Update disables the controller.
		/// </summary>
		public void DestroyPath()
		{
			Path = null;
		}
		
		/// <summary>
		/// Same rule as SetPath, with TransitionTarget driving the transition controller.
		/// </summary>
		private void SetTransition(bool forceInit)
		{
			if(_transitionController == null)
			{
	            TransitionTarget = null;
				
				if(_firstTime && DebugTraces)
				{
					Trace.Log("Navigation", "[NavigationManager] SetTransition(): Cannot make navigation transition, because the correct controller was not found !");
				}
			}
			if(_prevTransitionTarget != TransitionTarget || forceInit)
			{
				if(_transitionController != null)
				{
					_transitionController.enabled = (TransitionTarget != null);
					
					if(DebugTraces)
					{
						Trace.Log("Navigation", "[NavigationManager] SetTransition(): " + (TransitionTarget != null ? "Start" : "End") + " navigation transition" + (TransitionTarget != null ? ", transition target = " + TransitionTarget.name + "." : "."));
					}
				}
				
				_prevTransitionTarget = TransitionTarget;
			}
		}

		/// <summary>
		/// Like DestroyPath: the transition controller stops on the next Update.
		/// </summary>
		public void DestroyTransitionTarget()
		{
			TransitionTarget = null;
		}
		
		/// <summary>
		/// Maps the level to a damping with Mathf.Lerp, which clamps its factor to 0..1. Example:
		/// 10 gives 25 - 24 × 0.1 = 22.6, 50 gives 13, 100 or more gives 1, and negative levels
		/// give 25. Exactly 0 switches smoothing off instead.
		/// </summary>
		private void SetSmoothLevelMove(bool forceInit)
		{
			if(_prevSmoothLevelMove != SmoothLevelMove || forceInit)
			{
				if(SmoothLevelMove == 0f)
				{
					_smoothMove = false;
				}
				else
				{
					_smoothMove = true;
                    _moveDamping = Mathf.Lerp(25, 1f, (SmoothLevelMove / 100.0f));
				}
				
				_prevSmoothLevelMove = SmoothLevelMove;
			}
		}
		
		/// <summary>
		/// Same mapping for rotation; the default SmoothLevelRotate of 10 yields a rotation damping
		/// of 22.6.
		/// </summary>
		private void SetSmoothLevelRotate(bool forceInit)
		{
            if(_prevSmoothLevelRotate != SmoothLevelRotate || forceInit)
			{
                if(SmoothLevelRotate == 0f)
				{
					_smoothRotation = false;
				}
				else
				{
					_smoothRotation = true;
                      _rotationDamping = Mathf.Lerp(25, 1f, (SmoothLevelRotate / 100.0f));
				}
				
                _prevSmoothLevelRotate = SmoothLevelRotate;
			}
		}
		
		/// <summary>
		/// Recomputes the eye offset with the same formula as SetupCamera whenever CameraHeight
		/// changes; the camera itself is not moved here.
		/// </summary>
		private void SetCameraHeight(bool forceInit)
		{
			if(_prevCameraHeight != CameraHeight || forceInit)
			{
				_cameraYOffset = CameraHeight - ((_controller.height / 2.0f) - _controller.center.y);
				_prevCameraHeight = CameraHeight;
			}
		}
		
		/// <summary>
		/// Disables the main controller and clears its reference, then disables every optional
		/// controller; the optional ones stay off until a caller re-enables them, as SetControlMode
		/// does right after.
		/// </summary>
		private void ClearControllers()
		{
			if(_mainController != null)
            {
                _mainController.enabled = false;
				_mainController = null;
			}
			
			// Disabling useless controllers, also
			if(_dirPadController != null)
			{
				_dirPadController.enabled = false;
			}
			if(_touchPadController != null)
			{
				_touchPadController.enabled = false;
			}
			if(_clicToGoController != null)
			{
				_clicToGoController.enabled = false;
			}
			if(_bezierPathController != null)
			{
				_bezierPathController.enabled = false;
			}
			if(_transitionController != null)
			{
				_transitionController.enabled = false;
			}
		}

		/// <summary>
		/// Forwards to the current camera's EndTransition and does nothing when no main camera is
		/// set.
		/// </summary>
		private void EndCameraTransition()
		{
			if(_mainCamera != null)
			{
				_mainCamera.EndTransition();
			}
		}

		/// <summary>
		/// Looks up by type on this GameObject rather than through the dictionary, so it also finds
		/// components added after Start; it logs a warning and returns null when none exists.
		/// </summary>
		public T GetController<T>() where T : NavigationController
		{
			T controller = this.gameObject.GetComponent<T>();
			if(controller == null)
			{
				Trace.Warning("Navigation", "[NavigationManager] GetController<>(): Navigation controller of type '" + typeof(T).ToString() + "' was not found !");
			}
			
			return controller;
		}
		
		/// <summary>
		/// Camera counterpart of GetController, with the same lookup, warning and null result.
		/// </summary>
		public T GetCamera<T>() where T : NavigationCamera
		{
			T camera = this.gameObject.GetComponent<T>();
			if(camera == null)
			{
				Trace.Warning("Navigation", "[NavigationManager] GetCamera<>(): Navigation camera of type '" + typeof(T).ToString() + "' was not found !");
			}
			
			return camera;
		}
	}
}
