/*
 * Drives a CharacterController-based first-person body and is reached through a scene singleton.
 * Callers push rotation deltas through Rotate, Rotate_X and Rotate_Y, and movement through Move
 * and Jump. These build up in _rotationX, _rotationY and _moveDirectionToApplyWanted, and Update
 * turns them into rotation and one controller move per frame, adding gravity and carrying along
 * with a touched platform. Update runs only while _navigationPriority.CanBeUse() is true, and it
 * relies on Awake having fetched the controller and Start having built the priority states.
 * FixedUpdate and LateUpdate then re-align PlayerRoot to the flattened facing.
 */
using UnityEngine;
using Landenor.Helpers;
using DesignPatterns = Landenor.Helpers.DesignPatterns;

namespace Landenor.Navigation
{
	/// <summary>
	/// Expects a CharacterController on the same GameObject, because Awake reads its height and
	/// Update moves through it.
	/// </summary>
	public class Navigation : MonoBehaviour 
	{
		protected	Camera	_touchCamera			= null;
		/// <summary>
		/// When true, FixedUpdate tracks the touched transform's matrix and Update carries the
		/// controller along with that transform's motion.
		/// </summary>
		public		bool	movingEnvironement 		= false;


		#region Accessor's Functions

		public static Navigation Instance
		{ 
			get
			{
				return DesignPatterns.SingletonSceneOnlyGameObjectWithComponent<Navigation>.Instance;
			}
		}
		
		public static void DestroyInstance()
		{
			DesignPatterns.SingletonSceneOnlyGameObjectWithComponent<Navigation>.DestroyInstance();
		}

		public Camera TouchCamera				{ get { return _touchCamera;} }
		/// <summary>
		/// Half the controller height, set once in Awake.
		/// </summary>
		public float CameraYOffset				{ get { return _cameraYOffset; } }
		
		public CharacterController CharacController		{ get { return _controller; } }	
		
		public bool SmoothMove			{ get { return _smoothMove; } }
		public float MoveDamping		{ get { return _moveDamping; } }
		
		public bool IsGrounded			{ get { return _grounded; } }
		
		public UnityEngine.Quaternion OriginalRotation 	{ get { return _originalRotation; } }
		public UnityEngine.Quaternion AdditionalRotation{ get { return _additionalRotation; } }
		
		public bool SmoothRotation		{ get { return _smoothRotation; } }
		public float RotationDamping	{ get { return _rotationDamping; } }
		
		public float RotationX			{ get { return _rotationX; } }
		public float RotationY			{ get { return _rotationY; } }

		public PriorityManager.PriorityState NavigationPriority		{ get { return _navigationPriority; } }

		public PriorityManager.PriorityState KeyControlPriority		{ get { return _keyControlPriority; } }
		public PriorityManager.PriorityState ClickMovePriority		{ get { return _clickMovePriority; } }
		public PriorityManager.PriorityState ControlGUIPriority		{ get { return _controlGUIPriority; } }
		
		#endregion



		#region Variables

		// Camera
		public float CameraDistance						= 2f;

		public float RayCastThreshold					= 0.1f;

		public bool  HandlePlayerMeshVisibility			= true;
		/// <summary>
		/// -1 means every child of the mesh root counts as the shown model. Any other value shows
		/// only the child at that index.
		/// </summary>
		private int  _modelID							= -1;

		public bool ApplyGravity						= true;
		/// <summary>
		/// Units per second subtracted each frame from the wanted vertical speed. Update floors the
		/// result at -5.
		/// </summary>
		public float Gravity							= 10.0f;

		public float GlobalWalkSpeed					= 1f;
		public float GlobalRunSpeed						= 1f;
		public float GlobalJumpSpeed					= 1f;
		public float GlobalRotationSpeed				= 1f;
		
		// rotation limitation
		public float RotationXMinAngle					= -360f;
		/// <summary>
		/// ClampAngle wraps a value by 360 once and then clamps it. With -360..360 yaw is
		/// effectively free, while pitch stays within ±60.
		/// </summary>
		public float RotationXMaxAngle					= 360f;
		public float RotationYMinAngle					= -60f; 
		public float RotationYMaxAngle					= 60f; 
		
		public GameObject CameraObject;
		public Camera	Camera							= null;
		
		public string CameraName;
		
		protected	float						_cameraYOffset			= 0f;
		
		public Transform						PlayerRoot				= null;
		public Transform						PlayerMeshRoot			= null;
		/// <summary>
		/// Last value given to SetPlayerShowState. ChangeModelID toggles children only while this
		/// is true.
		/// </summary>
		private bool							_playerShowState		= true;

		
		// directionnal move
		private Vector3							_moveDirectionToApplyWanted	= new Vector3(0f, 0f, 0f);
		/// <summary>
		/// _moveDirectionToApplyWanted is the target velocity gathered from this frame's input plus
		/// the carried vertical speed. This field is the smoothed velocity actually passed to the
		/// controller.
		/// </summary>
		private Vector3							_moveDirectionToApply		= new Vector3(0f, 0f, 0f);
		
		protected bool							_smoothMove			= true;
		protected float							_moveDamping		= 10.0f;
		
		protected	CharacterController			_controller			= null;
		
		/// <summary>
		/// Read only by SetOrientation and SetFromTransform. Update applies pitch regardless of it.
		/// </summary>
		public bool								LockVerticalLook	= false;
		private bool							_grounded			= false;
		
		/// <summary>
		/// Set true in Awake, so only the first nonzero Move call in a frame is accumulated. Both
		/// Move overloads share _moveOnceFrame, and zero calls never stamp the frame.
		/// </summary>
		private bool							_moveOnce			= true;
		private int								_moveOnceFrame		= 0;
		
		// rotation
		protected UnityEngine.Quaternion		_originalRotation	= new UnityEngine.Quaternion(0,0,0,0);
		/// <summary>
		/// Update composes the final rotation as _additionalRotation * _originalRotation * yaw *
		/// pitch.
		/// </summary>
		protected UnityEngine.Quaternion		_additionalRotation	= UnityEngine.Quaternion.identity;
		
		protected float							_rotationX			= 0f;
		protected float							_rotationY			= 0f;
		
		protected bool							_smoothRotation		= true;
		protected float							_rotationDamping	= 10.0f;
		
		private bool							_rotateOnce			= true;
		/// <summary>
		/// Shared by Rotate, Rotate_X and Rotate_Y. A nonzero Rotate_X therefore blocks a later
		/// Rotate_Y in the same frame.
		/// </summary>
		private int								_rotateOnceFrame	= 0;
		
		public float							CameraTransitionTime;
		public float							CameraTransitionSpeed		= 1f;
		public iTween.EaseType					CameraTransitionMoveEaseType		= iTween.EaseType.easeInOutSine;
		public iTween.EaseType					CameraTransitionRotateEaseType		= iTween.EaseType.easeInOutSine;


		// Interaction
		protected PriorityManager.PriorityState		_navigationPriority;

		private PriorityManager.PriorityState		_keyControlPriority;
		private PriorityManager.PriorityState		_clickMovePriority;
		private PriorityManager.PriorityState		_controlGUIPriority;
		/// <summary>
		/// Level 11, one above _navigationPriority. Disable takes it and Enable leaves it.
		/// </summary>
		protected PriorityManager.PriorityState		_disableNavigationPriority;
		
		// debug
		public bool DebugTraces 				= true;
		
		#endregion
		
		

		// Platform
		private Transform 	activePlatform;
		/// <summary>
		/// World matrix of activePlatform as of the last FixedUpdate. It is reset whenever a
		/// different collider is hit.
		/// </summary>
		private Matrix4x4 	LastMatrix;
		private Vector3 	plateformVelocity;
		private Vector3 	activeGlobalPoint;
		/// <summary>
		/// Bottom-sphere centre of the controller in activePlatform space, recorded after each
		/// move. Transforming it back next frame gives the platform's displacement.
		/// </summary>
		private Vector3 	activeLocalPoint;
		private bool 		newPlatform;



		#region Unity Callback Functions

		protected void Awake ()
		{
			// Must succeed, since _cameraYOffset below and every later move use _controller.
			_controller			= this.GetComponent(typeof(CharacterController)) as CharacterController;
			// Freezing rotation keeps physics from tipping the body. Orientation comes only from
			// this script.
			if (this.rigidbody)
			{
				this.rigidbody.freezeRotation = true;
			}

			if (PlayerRoot == null)
			{
				PlayerRoot = transform.Find("PlayerRoot");
			}
			
			if (PlayerMeshRoot == null)
			{
				// Falls back to the same "PlayerRoot" child, so by default the mesh root and the
				// player root are one transform.
				PlayerMeshRoot = transform.Find("PlayerRoot");
			}
			
			if (DebugTraces)
			{
				Debug.Log("[Navigation]: PlayerRoot = " + PlayerRoot);
				Debug.Log("[Navigation]: PlayerMeshRoot = " + PlayerMeshRoot);
			}

			// Captured before any input, so yaw and pitch deltas are relative to the placed
			// orientation.
			_originalRotation	= transform.localRotation;
			
			_cameraYOffset		= _controller.height / 2f;

			_moveOnce			= true;
			_rotateOnce			= true;
		}

		
		protected virtual void Start ()
		{
			// Only the navigation and keyboard states take focus here. Click-move and GUI states
			// are created without taking focus.
			_navigationPriority		= new PriorityManager.PriorityState("NavigationManager", 10, PriorityManager.PriorityState.Layer.Control, PriorityManager.PriorityState.SameLevelAlreadyHere.Nothing, PriorityManager.PriorityState.HigherLevelAlreadyHere.Wait, PriorityManager.PriorityState.HigherLevelComming.Hide, false);
			_navigationPriority.TryTakeFocus();
			
			_keyControlPriority		= new PriorityManager.PriorityState("Navigation_Keyboard", 6, PriorityManager.PriorityState.Layer.Control, PriorityManager.PriorityState.SameLevelAlreadyHere.Nothing, PriorityManager.PriorityState.HigherLevelAlreadyHere.Wait, PriorityManager.PriorityState.HigherLevelComming.Hide, false);
			_keyControlPriority.TryTakeFocus();

			_clickMovePriority		= new PriorityManager.PriorityState("NavigationController_LongClick", 6, PriorityManager.PriorityState.Layer.Control, PriorityManager.PriorityState.SameLevelAlreadyHere.Nothing, PriorityManager.PriorityState.HigherLevelAlreadyHere.Wait, PriorityManager.PriorityState.HigherLevelComming.Hide, false);

			_controlGUIPriority		= new PriorityManager.PriorityState("Navigation_ControlGUI", 6, PriorityManager.PriorityState.Layer.Gui, PriorityManager.PriorityState.SameLevelAlreadyHere.Nothing, PriorityManager.PriorityState.HigherLevelAlreadyHere.Wait, PriorityManager.PriorityState.HigherLevelComming.Hide);

			// OnEnable runs before Start, so the first Enable sees this still null and skips it.
			_disableNavigationPriority			= new PriorityManager.PriorityState("Disable_Navigation", 11, PriorityManager.PriorityState.Layer.Control, PriorityManager.PriorityState.SameLevelAlreadyHere.Nothing, PriorityManager.PriorityState.HigherLevelAlreadyHere.Wait, PriorityManager.PriorityState.HigherLevelComming.Hide);
		}
		

		
		#endregion
		
		
		
		
		#region Generic Functions

		protected void OnEnable()
		{
			Enable();
		}
		
		
		
		protected void OnDisable()
		{
			Disable();
		}

		#endregion
		
		
		
		
		#region Public Functions
		
		public void Enable()
		{
			if (PriorityManager.Instance != null && _disableNavigationPriority != null)
			{
				_disableNavigationPriority.LeaveFocus();
			}
		}
		
		

		public void Disable()
		{
			if (PriorityManager.Instance != null && _disableNavigationPriority != null)
			{
				_disableNavigationPriority.TryTakeFocus();
			}
		}
		
		#endregion
		
		
		
		#region Internal functions

		/// <summary>
		/// Yaw builds up only while the current rotation is within 120° of base * yaw (pitch and
		/// additional rotation are ignored there), so it stops while smoothing lags far behind.
		/// Pitch always builds up, e.g. _rotationY 55 + 10 becomes 65 and is clamped to 60.
		/// </summary>
		public void Rotate(float rotationX, float rotationY)
		{
			if (_rotateOnce)
			{
				if (Time.frameCount == _rotateOnceFrame)
					return ;
				
				if (rotationX != 0f || rotationY != 0f)
					_rotateOnceFrame = Time.frameCount;
			}

			UnityEngine.Quaternion tempLocalRot	= UnityEngine.Quaternion.AngleAxis(_rotationX, Vector3.up);
			if (UnityEngine.Quaternion.Angle (transform.localRotation, _originalRotation * tempLocalRot) < 120.0f)
			{
				_rotationX += rotationX;
				_rotationX		= ClampAngle(_rotationX, RotationXMinAngle, RotationXMaxAngle);
			}
			_rotationY		+= rotationY;
			_rotationY		= ClampAngle(_rotationY, RotationYMinAngle, RotationYMaxAngle);
		}

		public void Rotate_X(float rotationX)
		{
			if (_rotateOnce)
			{
				if (Time.frameCount == _rotateOnceFrame)
					return ;
				
				if (rotationX != 0f)
					_rotateOnceFrame = Time.frameCount;
			}

			UnityEngine.Quaternion tempLocalRot	= UnityEngine.Quaternion.AngleAxis(_rotationX, Vector3.up);
			if (UnityEngine.Quaternion.Angle (transform.localRotation, _originalRotation * tempLocalRot) < 120.0f)
			{
				_rotationX += rotationX;
				_rotationX		= ClampAngle(_rotationX, RotationXMinAngle, RotationXMaxAngle);
			}
		}

		public void Rotate_Y(float rotationY)
		{
			if (_rotateOnce)
			{
				if (Time.frameCount == _rotateOnceFrame)
					return ;

				if (rotationY != 0f)
					_rotateOnceFrame = Time.frameCount;
			}

			_rotationY		+= rotationY;
			_rotationY		= ClampAngle(_rotationY, RotationYMinAngle, RotationYMaxAngle);
		}
		
		

		/// <summary>
		/// Splits a direction into a flat yaw base and a signed pitch. For (0,1,1) the flat vector
		/// is (0,0,1) and the angle is 45, kept positive because it points up. AngleAxis about
		/// Vector3.left then tilts forward upward. This pitch is not clamped.
		/// </summary>
		public void SetOrientation(Vector3 lookAtDir)
		{
			_originalRotation = Quaternion.LookRotation(new Vector3(lookAtDir.x, 0f, lookAtDir.z), Vector3.up);

			float angle = Vector3.Angle(new Vector3(lookAtDir.x, 0f, lookAtDir.z), lookAtDir);
			if (Vector3.Dot(Vector3.up, lookAtDir) <0f)
				angle *= -1f;
			
			_rotationX = 0f;
			_rotationY = angle;
			
			transform.localRotation = _originalRotation;
			if (LockVerticalLook == false)
				transform.localRotation *= Quaternion.AngleAxis(_rotationY, Vector3.left);
		}

		public void SetAdditionalOrientation(Quaternion addRot)
		{
			_additionalRotation = addRot;
		}
		
		/// <summary>
		/// Bakes the current rotation, including any pitch and additional rotation, into the new
		/// base, and zeroes both accumulated angles.
		/// </summary>
		public void ResetOriginalOrientation()
		{
			_originalRotation = transform.localRotation;
			_rotationX		= 0f;
			_rotationY		= 0f;
		}
		
		/// <summary>
		/// World-space input whose y is added to the wanted vertical speed, so gravity acts on it
		/// afterwards.
		/// </summary>
		public void Move(Vector3 moveDirection)
		{
			if (_moveOnce)
			{
				if (Time.frameCount == _moveOnceFrame)
					return ;

				if (moveDirection.sqrMagnitude > 0f)
					_moveOnceFrame = Time.frameCount;
			}
			
			_moveDirectionToApplyWanted		+= moveDirection;
		}

		/// <summary>
		/// Local input is turned to world space and flattened, so pitch does not lift the body.
		/// With front 1 and a 30° pitch, the horizontal speed is about 0.87.
		/// </summary>
		public void Move(float right, float front)
		{
			if (_moveOnce)
			{
				if (Time.frameCount == _moveOnceFrame)
					return ;

				if (right != 0f || front != 0f)
					_moveOnceFrame = Time.frameCount;
			}
			
			Vector3 tempDirection = transform.TransformDirection(new Vector3(right, 0, front));
			tempDirection.y = 0f;
			_moveDirectionToApplyWanted += tempDirection;
		}

		/// <summary>
		/// Also clears vertical speed, so any jump or fall in progress stops.
		/// </summary>
		public void ResetMove()
		{
			_moveDirectionToApply		= Vector3.zero;
			_moveDirectionToApplyWanted	= Vector3.zero;
		}
		
		/// <summary>
		/// With fromBottom, the body is lifted by height/2 - center.y. With height 2 and center.y 0
		/// that is 1, placing the controller's bottom on the source position. Yaw and pitch are
		/// taken as in SetOrientation.
		/// </summary>
		public void SetFromTransform(Transform transformSrc, bool fromBottom)
		{
			transform.position = transformSrc.position;

			if (fromBottom)
			{
				transform.position = transformSrc.position + Vector3.up * ((_controller.height / 2.0f) - _controller.center.y);
			}
			
			_originalRotation = Quaternion.LookRotation(new Vector3(transformSrc.forward.x, 0f, transformSrc.forward.z), Vector3.up);

			float angle = Vector3.Angle(new Vector3(transformSrc.forward.x, 0, transformSrc.forward.z), transformSrc.forward);
			if (Vector3.Dot(Vector3.up, transformSrc.forward) < 0f)
				angle *= -1f;
			
			_rotationX = 0f;
			_rotationY = angle;
			
			transform.localRotation = _originalRotation;
			if (LockVerticalLook == false)
				transform.localRotation *= Quaternion.AngleAxis(_rotationY, Vector3.left);
		}

		
		/// <summary>
		/// _grounded comes from the previous Update's move. The jump replaces the vertical speed
		/// rather than adding to it.
		/// </summary>
		public void Jump(float jumpSpeed)
		{
			if (_grounded)
			{
				_moveDirectionToApplyWanted.y = jumpSpeed;
			}
		}

		
		protected virtual void Update()
		{
			if (_navigationPriority.CanBeUse() == false)
				return ;

			Quaternion rotX = UnityEngine.Quaternion.AngleAxis(_rotationX, Vector3.up);
			Quaternion rotY = UnityEngine.Quaternion.AngleAxis(_rotationY, Vector3.left);
			
			if (_smoothRotation)
			{
				// t = damping × deltaTime, e.g. 10 × 1/60 ≈ 0.17 of the remaining turn per frame.
				// The line after strips any roll the Slerp picks up.
				transform.localRotation = Quaternion.Slerp(transform.localRotation, _additionalRotation * _originalRotation * rotX * rotY, _rotationDamping * Time.deltaTime);
				if (DebugTraces)
				{
					// Draws the target facing without _additionalRotation.
					Vector3 direction = _originalRotation * rotX * rotY * Vector3.forward;
					Debug.DrawLine(transform.position, transform.position + direction * 10.0f);
				}
				transform.localRotation = Quaternion.Euler(new Vector3(transform.localRotation.eulerAngles.x, transform.localRotation.eulerAngles.y, 0f));
			}
			else
			{
				transform.localRotation = _additionalRotation * _originalRotation * rotX * rotY;
			}
			
			if (_smoothMove)
			{
				if (ApplyGravity)
				{
					_moveDirectionToApply = Vector3.Lerp(_moveDirectionToApply, _moveDirectionToApplyWanted, _moveDamping * Time.deltaTime);
					// With gravity, only horizontal motion is damped. Vertical speed is copied
					// directly so jumps and falls respond at once.
					_moveDirectionToApply = new Vector3(_moveDirectionToApply.x, _moveDirectionToApplyWanted.y, _moveDirectionToApply.z);
				}
				else
				{
					_moveDirectionToApply = Vector3.Lerp(_moveDirectionToApply, _moveDirectionToApplyWanted, _moveDamping * Time.deltaTime);
				}
			}
			else
			{
				_moveDirectionToApply = _moveDirectionToApplyWanted;
			}
			
			
			if (ApplyGravity)
			{
				_moveDirectionToApplyWanted.y -= Gravity * Time.deltaTime;
				// From rest at Gravity 10, the -5 floor is reached after half a second.
				if (_moveDirectionToApplyWanted.y < -5f)
				{
					_moveDirectionToApplyWanted.y = -5f;
				}
			}
      		
			Vector3 moveWithPlatform = Vector3.zero;
			// The platform's displacement is applied as its own Move before the input move.
			if (MoveWithPlatform())
			{
				Vector3 newGlobalPoint = activePlatform.TransformPoint(activeLocalPoint);
				moveWithPlatform = newGlobalPoint - activeGlobalPoint;
				if (moveWithPlatform != Vector3.zero)
				{
					_controller.Move(moveWithPlatform);
				}
			}



			CollisionFlags flags = _controller.Move(_moveDirectionToApply * Time.deltaTime);
			
			// Grounded only when this frame's input move touched something below.
			_grounded = ((flags & CollisionFlags.CollidedBelow) != 0)?(true):(false);
			
			// Horizontal input lasts one frame, so callers must repeat Move every frame. Vertical
			// speed persists only while gravity applies.
			_moveDirectionToApplyWanted.x = 0f;
			_moveDirectionToApplyWanted.z = 0f;
			
			if (!ApplyGravity)
				_moveDirectionToApplyWanted.y = 0f;
      		
			if (MoveWithPlatform())
			{
				// Bottom-sphere centre: with height 2, center.y 0 and radius 0.5, this point sits
				// 0.5 below the transform.
				activeGlobalPoint = transform.position + (Vector3.up * (_controller.center.y - _controller.height*0.5f + _controller.radius));
				activeLocalPoint = activePlatform.InverseTransformPoint(activeGlobalPoint);
			}
		}

		/// <summary>
		/// Inside FixedUpdate, Time.deltaTime gives the fixed step, so this is the platform point's
		/// velocity over one physics step.
		/// </summary>
		private void FixedUpdate()
		{
			if(movingEnvironement == true)
			{
				if (activePlatform != null)
				{
					if (!newPlatform)
					{
						plateformVelocity =  (activePlatform.localToWorldMatrix.MultiplyPoint3x4(activeLocalPoint) - LastMatrix.MultiplyPoint3x4(activeLocalPoint)) / Time.deltaTime;
					}
					
					LastMatrix	= activePlatform.localToWorldMatrix;
					newPlatform = false;
				}
				else
				{
					plateformVelocity = Vector3.zero;
				}
			}

			// Runs here and in LateUpdate so PlayerRoot follows the rotation applied in Update.
			UpdatePlayerRoot();
		}

		private void	LateUpdate()
		{
			UpdatePlayerRoot();
		}

		private bool	MoveWithPlatform ()
		{
			return (
				movingEnvironement
				&&	activePlatform != null);
		}



		private void OnControllerColliderHit (ControllerColliderHit hit)
		{
			// Any collider the controller hits, ground included, becomes activePlatform. Nothing
			// here clears it back to null.
			if (hit.collider.gameObject.transform != activePlatform)
			{
				activePlatform	= hit.collider.gameObject.transform;
				LastMatrix = hit.collider.gameObject.transform.localToWorldMatrix;
			}
		}
		
		

		/// <summary>
		/// Gives PlayerRoot a yaw-only world facing. As a child of this transform, its local
		/// rotation cancels the parent's rotation first.
		/// </summary>
		public void UpdatePlayerRoot()
		{
			if (PlayerRoot != null)
			{
				if (PlayerRoot.parent == this.transform)
				{
					PlayerRoot.transform.localRotation = Quaternion.Inverse(transform.localRotation) * Quaternion.LookRotation(new Vector3(transform.forward.x, 0f, transform.forward.z));
				}
				else
				{
					PlayerRoot.transform.rotation = Quaternion.LookRotation(new Vector3(transform.forward.x, 0f, transform.forward.z));
				}
				
				PlayerRoot.transform.position = transform.position;
			}
		}
		
		/// <summary>
		/// Hiding deactivates every child except "HeadPos". Showing activates only the selected
		/// model, or all children when _modelID is -1, and leaves the rest as they are.
		/// </summary>
		public void SetPlayerShowState(bool active)
		{
			Transform playerMeshRoot = PlayerMeshRoot;
			if (playerMeshRoot == null)
				playerMeshRoot = PlayerRoot;
			
			if (playerMeshRoot == null)
				return ;
			
			
			_playerShowState = active;
			
			for(int i = 0; i < playerMeshRoot.childCount; ++i)
			{
				if (active == false ||
				    (_modelID == -1) || (active == true && _modelID == i))
				{
					if (playerMeshRoot.GetChild(i).gameObject.name != "HeadPos")
						playerMeshRoot.GetChild(i).gameObject.SetActive(active);
				}
			}
		}
		
		/// <summary>
		/// Applies only while shown. The chosen child is activated even if named "HeadPos", and the
		/// others are deactivated except "HeadPos". An out-of-range id leaves only "HeadPos" as it
		/// was.
		/// </summary>
		public void ChangeModelID(int modelID)
		{
			Transform playerMeshRoot = PlayerMeshRoot;
			if (playerMeshRoot == null)
				playerMeshRoot = PlayerRoot;
			
			if (playerMeshRoot == null)
				return ;

			_modelID = modelID;
			if (_playerShowState)
			{
				for(int i = 0; i < playerMeshRoot.childCount; ++i)
				{
					if (_modelID == -1 || _modelID == i)
					{
						playerMeshRoot.GetChild(i).gameObject.SetActive(true);
					}
					else if (playerMeshRoot.GetChild(i).gameObject.name != "HeadPos")
					{
						playerMeshRoot.GetChild(i).gameObject.SetActive(false);
					}
				}
			}
		}
		
		#endregion
		
		

		
		#region Privates functions
		
		/// <summary>
		/// Wraps by 360 at most once, then clamps: -370 becomes -10 and 400 becomes 40.
		/// </summary>
		private float ClampAngle(float angle, float min, float max)
		{
			if (angle < -360f)
				angle += 360f;
			if (angle > 360f)
				angle -= 360f;
			return Mathf.Clamp(angle, min, max);
		}
		
		#endregion
	}
}
