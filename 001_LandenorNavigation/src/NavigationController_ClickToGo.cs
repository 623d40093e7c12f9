/*
 * Moves a character to a point the user taps or clicks on the ground, either by steering straight
 * at it or by following a NavMeshAgent. onTap stores a finished tap's screen position, and
 * GlobalUpdate turns it into a raycast and calls GoTo, which probes down to find ground, places
 * the destination marker and starts the trip. MoveUpdate and LookAtUpdate then walk and turn the
 * character each frame until it is within the stopping distance, and every way of ending a trip
 * hides the marker, releases GUI focus and raises OnEndMove. All of this is gated by the
 * controller's priority state, and a trip is cut short when the main controller gets keyboard or
 * touch input. The agent is built or destroyed when UsePathfinding changes, and a warning caught
 * by LogCallback turns pathfinding off when no NavMesh exists.
 */
using UnityEngine;
using Landenor.Helpers;
using Landenor.Helpers.Camera;
using TouchScript.Gestures;
using Landenor.Helpers.Input;

namespace Landenor.Navigation
{
    /// <summary>
    /// Relies on base-class state (_navigation, _canControl, _gestures, _moveDirection, _rotationX,
    /// _rotationY) and hooks into its OnEnable, GlobalUpdate, MoveUpdate, LookAtUpdate,
    /// OnBecomeUnActive and OnDisable calls.
    /// </summary>
    public class NavigationController_ClickToGo : NavigationController
    {
        /// <summary>
        /// Walk speed
        /// </summary>
        public float WalkSpeed = 5f;
        /// <summary>
        /// Rotation speed
        /// </summary>
        public float RotationSpeed = 5f;
        /// <summary>
        /// The scale of the target marker
        /// </summary>
        public Vector3 MarkerScale = new Vector3(0.1f, 0.1f, 0.1f);
        /// <summary>
        /// The marker prefab instantiate when user clicks at destination point
        /// </summary>
        public GameObject MarkerPrefab;
        /// <summary>
        /// The material of markers 
        /// </summary>
        public Material MarkerMaterial;
        /// <summary>
        /// The texture of standard marker
        /// </summary>
        public Texture MarkerTexture;
        /// <summary>
        /// The texture of target marker (it is visible when controller shows targed on ground)
        /// </summary>
        public Texture MarkerTargetTexture;
        /// <summary>
        /// Rotate target marker around left axis
        /// </summary>
        public bool rotateTargetAroundLeftAxis = true;
        /// <summary>
        /// Raycast hit detection layer
        /// </summary>
        public LayerMask RaycastLayerMask = -1;
        /// <summary>
        /// Minimum distance of click handling
        /// </summary>
        public float ClickHandleMininimumDistance = 1f;
        /// <summary>
        /// Maximum distance of click handling
        /// </summary>
        public float ClickHandleMaximumDistance = 25f;
        /// <summary>
        /// If set this option to "true", controller will move with constant velocity
        /// </summary>
        public bool ConstantMoveVelocity = true;
        /// <summary>
        /// Slope rotation speed
        /// </summary>
        public float SlopeRotationSpeed = 1f;
        /// <summary>
        /// Stopping distance
        /// </summary>
        public float StoppingDistance = 1f;
        /// <summary>
        /// When user presses any control button, it will stop moving on it`s way. Also, when "UseMainController()" is called this controller will stop moving onto it`s way .
        /// </summary>
        public bool StopOnUserControl = true;
        /// <summary>
        /// Click time limit
        /// </summary>
        public float ClickTimeLimit = 0.5f;
        /// <summary>
        /// Click distance limit
        /// </summary>
        public float ClickDistanceLimit = 1f;
        /// <summary>
        /// If true, controller will use pathfinding
        /// </summary>
        public bool UsePathfinding;
        /// <summary>
        /// If this option set to "True" then you will see where character will be moved by clicking mouse left button
        /// </summary>
        public bool ShowTarget;
        /// <summary>
        /// This delegate will be called when click-to-go controller stops moving.
        /// </summary>
        public EndMoveCallback OnEndMove;
        public delegate void EndMoveCallback();

        #region Private fields

        /// <summary>
        /// Screen position of the last accepted tap; it is only meaningful while
        /// _tapGestureRecognized is true.
        /// </summary>
        private Vector2 _tapGestureTouchPos = Vector2.zero;
        /// <summary>
        /// Last value of UsePathfinding that EnablePathfinding acted on, so the agent is built or
        /// destroyed only when the option changes.
        /// </summary>
        private bool _prevUsePathfinding;
        private NavMeshAgent _navMeshAgent;
        /// <summary>
        /// Set to true just before the agent is added, then cleared by LogCallback if Unity logs
        /// the no-NavMesh warning during that call.
        /// </summary>
        private bool _agentCreationSuccessfull;

        /// <summary>
        /// Marker shown at the current destination for as long as a trip lasts.
        /// </summary>
        private GameObject _navPoint;
        /// <summary>
        /// Preview marker that follows the mouse when ShowTarget is on; it is hidden again at the
        /// start of every GlobalUpdate.
        /// </summary>
        private GameObject _TargetMarker;
        /// <summary>
        /// True from GoTo until the trip ends; MoveUpdate and LookAtUpdate only act while it is
        /// set.
        /// </summary>
        private bool _goToTarget;
        /// <summary>
        /// Destination used only without pathfinding; with pathfinding the agent holds the
        /// destination instead.
        /// </summary>
        private Vector3 _targetPoint;

        private TapGestureExtended _clicToGoTapGesture;
        /// <summary>
        /// Raised by onTap and cleared by GlobalUpdate, so each tap leads to at most one GoTo.
        /// </summary>
        private bool _tapGestureRecognized;

        #endregion

        #region Public & override methods

        /// <summary>
        /// Is click-to-go controller going to target
        /// </summary>
        public bool IsGoingToTarget
        {
            get
            {
                return _goToTarget;
            }
        }

        /// <summary>
        /// Go to point, given as parameter
        /// </summary>
        /// <param name="point">Point, where character will be moved.</param>
        public void GoTo(Vector3 point)
        {
            RaycastHit hit;

            // Starts the ray above the point by the character height times RayCastThreshold and
            // casts straight down 100 units, so a point on or just above a surface snaps to the
            // ground; with height 2 and threshold 0.5 the ray starts 1 unit up.
            Ray ray = new Ray(point + Vector3.up * _navigation.CharacController.height * _navigation.RayCastThreshold, -Vector3.up);
            bool wasHit = Physics.Raycast(ray, out hit, 100f, RaycastLayerMask.value);

            // When nothing lies below the point the call does nothing at all: no marker, no trip
            // and no focus change.
            if (!wasHit)
            {
                return;
            }

            if (!UsePathfinding)
            {
                _targetPoint = hit.point;
            }
            else
            {
                SetNavMeshAgentDestination(hit.point);
            }
            _navPoint.SetActive(true);
            // Lifts the marker 0.01 units off the surface so it is not buried in the ground mesh.
            _navPoint.transform.position = hit.point + Vector3.up * 0.01f;
            if (rotateTargetAroundLeftAxis)
            {
                // LookRotation aims the marker's z axis along the surface normal, and the extra
                // -90 degree turn lays the plane flat against that surface.
                _navPoint.transform.localRotation = Quaternion.LookRotation(hit.normal) * Quaternion.AngleAxis(-90f, Vector3.left);
            }
            // Set after SetNavMeshAgentDestination on purpose, because that method only
            // repositions and enables the agent when no trip is running yet.
            _goToTarget = true;

            // Each path that ends a trip calls LeaveFocus to give this focus back.
            _navigation.ControlGUIPriority.TryTakeFocus();
        }

        protected override void OnEnable()
        {
            base.OnEnable();

            #region Create canControl
            
            // The priority state is built anew on each enable; its CanBeUse result later gates
            // onTap, hover preview, click handling, movement and rotation.
            _canControl = new PriorityManager.PriorityState("NavigationController_ClickToGo", 5,
                                                            PriorityManager.PriorityState.Layer.User1,
                                                            PriorityManager.PriorityState.SameLevelAlreadyHere.Nothing,
                                                            PriorityManager.PriorityState.HigherLevelAlreadyHere.Wait,
                                                            PriorityManager.PriorityState.HigherLevelComming.Hide);

            #endregion
            _canControl.TryTakeFocus();

            if (MarkerTexture == null)
            {
                Trace.Warning("Navigation", "[NavigationController_ClickToGo]: No texture was set for the marker !");
            }
            // Without a prefab a built-in plane is used; the target marker below is built the same
            // way.
            if (MarkerPrefab == null)
            {
                // Not Use Prefab
                _navPoint = GameObject.CreatePrimitive(PrimitiveType.Plane);
            }
            else
            {
                _navPoint = (GameObject)GameObject.Instantiate(MarkerPrefab);
            }
            _navPoint.name = "NavPoint";
            // Removes the mesh collider so the marker cannot block the ground raycasts, which by
            // default test every layer.
            if (_navPoint.GetComponent<MeshCollider>() != null)
            {
                GameObject.Destroy(_navPoint.GetComponent<MeshCollider>());
            }
            _navPoint.transform.parent = _navigation.transform.parent;
            // Apply Material
            if (MarkerMaterial == null)
            {
                // Stored back into the field, so the same material is reused for the target marker
                // and on later enables.
                MarkerMaterial = new Material(Shader.Find("Transparent/Diffuse"));
            }
            if (_navPoint.renderer != null)
            {
                // Reading renderer.material gives this renderer its own copy, so setting the
                // texture here does not change MarkerMaterial or the other marker.
                _navPoint.renderer.material = MarkerMaterial;
                _navPoint.renderer.material.mainTexture = MarkerTexture;
                if (MarkerTexture == null)
                {
                    // Zero alpha hides an untextured marker when the material's shader is
                    // transparent.
                    _navPoint.renderer.material.color = new Color(1f, 1f, 1f, 0f);
                }
            }
            _navPoint.transform.localScale = MarkerScale;
            // Stays hidden until GoTo shows it.
            _navPoint.SetActive(false);


            if (MarkerPrefab == null)
            {
                // Not Use Prefab
                _TargetMarker = GameObject.CreatePrimitive(PrimitiveType.Plane);
            }
            else
            {
                _TargetMarker = (GameObject)GameObject.Instantiate(MarkerPrefab);
            }
            _TargetMarker.name = "TargetPoint";
            if (_TargetMarker.GetComponent<MeshCollider>() != null)
            {
                GameObject.Destroy(_TargetMarker.GetComponent<MeshCollider>());
            }
            _TargetMarker.transform.parent = _navigation.transform.parent;
            // Apply Material
            if (MarkerMaterial == null)
            {
                MarkerMaterial = new Material(Shader.Find("Transparent/Diffuse"));
            }
            if (_TargetMarker.renderer != null)
            {
                _TargetMarker.renderer.material = MarkerMaterial;
                // Uses MarkerTargetTexture rather than MarkerTexture, which is what tells the
                // hover preview apart from the destination marker.
                _TargetMarker.renderer.material.mainTexture = MarkerTargetTexture;
                if (MarkerTargetTexture == null)
                {
                    _TargetMarker.renderer.material.color = new Color(1f, 1f, 1f, 0f);
                }
            }
            _TargetMarker.transform.localScale = MarkerScale;
            _TargetMarker.SetActive(false);

            
            // Create Tap Gesture
            if (_navigation.TouchCamera != null)
            {
                // The tap gesture lives on the touch camera and starts disabled; it reaches the
                // base class's gesture list only when that list exists.
                _clicToGoTapGesture = _navigation.TouchCamera.gameObject.AddComponent<TapGestureExtended>();
                _clicToGoTapGesture.TimeLimit = ClickTimeLimit;
                _clicToGoTapGesture.DistanceLimit = ClickDistanceLimit;
                _clicToGoTapGesture.enabled = false;
                // onTap only records the tap; the raycast and GoTo happen later in GlobalUpdate.
                _clicToGoTapGesture.StateChanged += onTap;
                _tapGestureRecognized = false;
                _tapGestureTouchPos = Vector2.zero;

                if (_gestures != null)
                {
                    _gestures.Add(_clicToGoTapGesture);
                }
            }
            // Reset to false so that, if UsePathfinding is already true, the first GlobalUpdate
            // sees a change and creates the agent.
            _prevUsePathfinding = false;

            // Lets LogCallback see Unity's log output while the agent is being created; it is
            // removed again in OnDisable.
            Trace.unityLogCallback += LogCallback;
        }

        protected override void GlobalUpdate()
        {
            base.GlobalUpdate();

            // Runs every frame but only does work when UsePathfinding has changed since the last
            // call.
            EnablePathfinding();

            // Because && binds tighter than ||, a trip stops either when this controller loses its
            // priority or when StopOnUserControl is on and the main controller gets input.
            if (_goToTarget && (!_canControl.CanBeUse() || StopOnUserControl && UseMainController()))
            {
                _goToTarget = false;
                StopNavMeshAgent();
                _navPoint.SetActive(false);
                _navigation.ControlGUIPriority.LeaveFocus();
                if (OnEndMove != null)
                {
                    OnEndMove();
                }
            }

            // Hidden first and shown again only if this frame's preview raycast succeeds, so it
            // disappears as soon as the mouse leaves valid ground.
            _TargetMarker.SetActive(false);
            if (_canControl.CanBeUse())
            {
                // Show target
                if (ShowTarget)
                {
                    // The preview follows the mouse position, not the tap position.
                    Ray ray = _navigation.Camera.ScreenPointToRay(Input.mousePosition);
                    RaycastHit hit;
                    // Only hits farther than ClickHandleMininimumDistance and within
                    // ClickHandleMaximumDistance count; with 1 and 25, a hit at 0.5 units is
                    // ignored.
                    if (Physics.Raycast(ray, out hit, ClickHandleMaximumDistance, RaycastLayerMask.value) && (hit.distance > ClickHandleMininimumDistance))
                    {
                        float pointOrientation = Vector3.Dot(Vector3.up, hit.normal);
                       
                        Vector3 hitPoint;
                        if (Mathf.Abs(pointOrientation) <= 0.1f)
                        {
                            hitPoint = hit.point;
                        }
                        else
                        {
                            hitPoint = hit.point;
                        }

                        RaycastHit hitHandle;
                        // Uses the same downward probe as GoTo, so the preview sits where a click
                        // would place the destination.
                        Ray rayHandle = new Ray(hitPoint + Vector3.up * _navigation.CharacController.height * _navigation.RayCastThreshold, -Vector3.up);
                        bool wasHit = Physics.Raycast(rayHandle, out hitHandle, 100f, RaycastLayerMask.value);

                        if (wasHit)
                        {
                            _TargetMarker.SetActive(true);
                            _TargetMarker.transform.position = hitHandle.point + Vector3.up * 0.01f;

                            if (rotateTargetAroundLeftAxis)
                            {
                                _TargetMarker.transform.localRotation = Quaternion.LookRotation(hitHandle.normal) * Quaternion.AngleAxis(-90f, Vector3.left);
                            }
                        }
                        else
                        {
                            _TargetMarker.SetActive(false);
                        }
                    }
                }

                // Handle input
                if (_tapGestureRecognized)
                {
                    // Cleared before the raycast, so a tap that misses the ground is dropped and
                    // not retried.
                    _tapGestureRecognized = false;
                    Ray ray = _navigation.Camera.ScreenPointToRay(_tapGestureTouchPos);
                    RaycastHit hit;
                    if (Physics.Raycast(ray, out hit, ClickHandleMaximumDistance, RaycastLayerMask.value) && (hit.distance > ClickHandleMininimumDistance))
                    {
                        float pointOrientation = Vector3.Dot(Vector3.up, hit.normal);

                        // A dot product of at most 0.1 with up means a near-vertical surface,
                        // about 84 to 96 degrees from horizontal; the point is pushed one unit out
                        // along the normal so GoTo's downward probe lands in front of the wall.
                        if (Mathf.Abs(pointOrientation) <= 0.1f)
                        {
                            GoTo(hit.point + hit.normal.normalized);
                        }
                        else
                        {
                            GoTo(hit.point);
                        }
                    }
                }
            }

        }

        /// <summary>
        /// Builds a NavMeshAgent on its own GameObject when UsePathfinding turns on and destroys it
        /// when it turns off; the agent is copied from the character's position, shape and speeds
        /// once, at creation.
        /// </summary>
        private void EnablePathfinding()
        {
            if (_prevUsePathfinding != UsePathfinding)
            {
                if (UsePathfinding)
                {
                    // Assumed true here; LogCallback clears it if AddComponent logs the no-NavMesh
                    // warning, and the check below reads the result.
                    _agentCreationSuccessfull = true;
                    GameObject agentGO = new GameObject("NavMeshAgent");
                    agentGO.transform.position = _navigation.Camera.transform.position;
                    _navMeshAgent = agentGO.AddComponent<NavMeshAgent>();

                    if (!_agentCreationSuccessfull)
                    {
                        Trace.Error("Navigation", "[NavigationController_ClickToGo] EnablePathfinding(): Cannot use pathfinding, because there is no valid NavMesh !");
                        // Turning the option off and then recording it in _prevUsePathfinding
                        // keeps this method from trying again each frame.
                        UsePathfinding = false;
                        Destroy(_navMeshAgent.gameObject);
                        _navMeshAgent = null;
                    }
                    else
                    {
                        if (_navMeshAgent == null)
                        {
                            agentGO.transform.position = _navigation.Camera.transform.position;
                            _navMeshAgent = agentGO.AddComponent<NavMeshAgent>();
                        }

                        if (_navMeshAgent.hasPath)
                        {
                            _navMeshAgent.Stop();
                            _navMeshAgent.ResetPath();
                        }

                        if (_navigation.DebugTraces)
                        {
                            Trace.Log("Navigation", "[NavigationController_ClickToGo] EnablePathfinding(): Enable pathfinding for click-to-go controller");
                        }
                        // Left disabled until SetNavMeshAgentDestination enables it for a trip.
                        _navMeshAgent.enabled = false;
                        _navMeshAgent.transform.position = _navigation.transform.position;
                        _navMeshAgent.transform.rotation = Quaternion.Euler(new Vector3(0, _navigation.transform.localRotation.eulerAngles.y, 0));
                        _navMeshAgent.radius = _navigation.CharacController.radius;
                        _navMeshAgent.height = _navigation.CharacController.height;
                        // Moves the agent's origin to match the character's capsule; height 2 with
                        // center.y 1 gives 0, and center.y 0 gives 1.
                        _navMeshAgent.baseOffset = _navigation.CharacController.height / 2f - _navigation.CharacController.center.y;

                        // WalkSpeed, RotationSpeed and StoppingDistance are copied only here, so
                        // later changes reach the agent only when it is rebuilt.
                        _navMeshAgent.speed = WalkSpeed;
                        _navMeshAgent.angularSpeed = RotationSpeed;
                        _navMeshAgent.stoppingDistance = StoppingDistance;
                    }
                }
                else
                {
                    if (_navigation.DebugTraces)
                    {
                        Trace.Log("Navigation", "[NavigationController_ClickToGo] EnablePathfinding(): Disable pathfinding for click-to-go controller");
                    }
                    // Also clears _navMeshAgent, so the pathfinding branches of MoveUpdate and
                    // LookAtUpdate do nothing afterwards.
                    DestroyNavMeshAgent();
                }
                // Recorded in every branch, so this runs once per change of the option.
                _prevUsePathfinding = UsePathfinding;
            }
        }

        /// <summary>
        /// Walks the character toward the destination while a trip is active and ends the trip when
        /// it is close enough.
        /// </summary>
        protected override void MoveUpdate()
        {
            base.MoveUpdate();

            if (_canControl.CanBeUse() && _goToTarget)
            {
                if (!UsePathfinding)
                {
                    if (!ConstantMoveVelocity)
                    {
                        // Classic move (not constant velocity)
                        Vector3 directionVector = _targetPoint - _navigation.transform.position;
                        // Slerp clamps its factor to 0..1, so the step never passes the target;
                        // with GlobalWalkSpeed 1, WalkSpeed 5 and a 0.02 s frame the factor is
                        // 0.1, so each step covers part of the remaining offset and shrinks as the
                        // target nears.
                        Vector3 motion = Vector3.Slerp(Vector3.zero, directionVector, _navigation.GlobalWalkSpeed * WalkSpeed * Time.deltaTime);
                        _navigation.Move(motion);
                    }
                    else
                    {
                        // Constant move speed
                        _moveDirection = _navigation.transform.forward;
                        // The flattened, normalized forward keeps speed independent of pitch;
                        // steering comes from LookAtUpdate turning the character toward the
                        // target.
                        _moveDirection.y = 0f;
                        _moveDirection.Normalize();
                        // The vector passed to Move has length GlobalWalkSpeed times WalkSpeed,
                        // for example 5 with 1 and 5.
                        _navigation.Move(_moveDirection * _navigation.GlobalWalkSpeed * WalkSpeed);
                    }

                    // Only horizontal distance counts, so height differences cannot stop arrival;
                    // with StoppingDistance 1 an offset of (0.6, 3, 0.7) gives 0.85, which is at
                    // most 1, so the trip ends.
                    if (Vector3.Scale(_targetPoint - _navigation.transform.position, new Vector3(1f, 0f, 1f)).sqrMagnitude <= (StoppingDistance * StoppingDistance))
                    {
                        _goToTarget = false;
                        _navPoint.SetActive(false);
                        _navigation.ControlGUIPriority.LeaveFocus();

                        if (OnEndMove != null)
                        {
                            OnEndMove();
                        }
                    }
                }
                else
                {
                    if (_navMeshAgent != null)
                    {
                        // Skipped while the path is still being computed, since remainingDistance
                        // is not yet meaningful.
                        if (!_navMeshAgent.pathPending)
                        {
                            // replication of NavMeshAgent
                            _navigation.transform.position = new Vector3(_navMeshAgent.transform.position.x, _navigation.transform.position.y, _navMeshAgent.transform.position.z);
                            _moveDirection = _navigation.transform.forward;
                            _moveDirection.y = 0f;
                            _moveDirection.Normalize();
                            _navigation.Move(_moveDirection);

                            // The trip ends once the agent is within its stopping distance of the
                            // path end.
                            if (_navMeshAgent.remainingDistance <= _navMeshAgent.stoppingDistance)
                            {
                                _goToTarget = false;
                                StopNavMeshAgent();
                                _navPoint.SetActive(false);
                                _navigation.ControlGUIPriority.LeaveFocus();

                                if (OnEndMove != null)
                                {
                                    OnEndMove();
                                }
                            }
                        }
                    }
                }

            }
        }

        /// <summary>
        /// Turns the character toward its target while a trip is active: straight at the target
        /// without pathfinding, or to match the agent's facing with it.
        /// </summary>
        protected override void LookAtUpdate()
        {
            base.LookAtUpdate();

            Vector3 thisLook, thisRight, directionPoint;

            if (_canControl.CanBeUse() && _goToTarget)
            {
                if (!UsePathfinding)
                {
                    thisLook = _navigation.transform.forward;
                    thisLook.y = 0f;
                    thisRight = _navigation.transform.right;
                    thisRight.y = 0f;
                    directionPoint = _targetPoint - _navigation.transform.position;
                    directionPoint.y = 0f;
                    // Vector3.Angle is never negative, so the dot product with the flattened right
                    // vector supplies the sign: negative means the target lies to the left.
                    _rotationX = Vector3.Angle(thisLook, directionPoint);

                    if (Vector3.Dot(thisRight, directionPoint) < 0f)
                    {
                        _rotationX *= -1f;
                    }
                    // LerpAngle(0, a, t) returns a fraction t of the shortest signed angle; with
                    // GlobalRotationSpeed 1, RotationSpeed 5 and a 0.02 s frame t is 0.01, so a 40
                    // degree gap turns by 0.4 degrees this frame.
                    _rotationX = Mathf.LerpAngle(0f, _rotationX, _navigation.GlobalRotationSpeed * RotationSpeed * Time.deltaTime / 10f);
                    // Pitch is taken from localEulerAngles.x in the range 0 to 360; LerpAngle
                    // reads 350 as -10, so with t 0.01 this gives -0.1.
                    _rotationY = _navigation.transform.localEulerAngles.x;
                    _rotationY = Mathf.LerpAngle(0f, _rotationY, _navigation.GlobalRotationSpeed * RotationSpeed * Time.deltaTime / 10f);
                    _navigation.Rotate(_rotationX, _rotationY);
                }
                else
                {
                    if (_navMeshAgent != null)
                    {
                        if (!_navMeshAgent.pathPending)
                        {
                            thisLook = _navigation.transform.forward;
                            thisLook.y = 0f;
                            thisRight = _navigation.transform.right;
                            thisRight.y = 0f;
                            Vector3 nmaLook = _navMeshAgent.transform.forward;
                            nmaLook.y = 0f;

                            // With pathfinding the heading follows the agent's own facing, not the
                            // destination point.
                            _rotationX = Vector3.Angle(thisLook, nmaLook);
                            if (Vector3.Dot(thisRight, nmaLook) < 0f)
                            {
                                _rotationX *= -1f;
                            }

                            // Pitch stays zero unless slope correction is on and the ground lies
                            // within 2 units below the character.
                            _rotationY = 0f;
                            RaycastHit hit;
                            if (SlopeRotationSpeed != 0f && Physics.Raycast(_navigation.transform.position, -Vector3.up, out hit,
                                                                                2f, RaycastLayerMask.value))
                            {
                                // The slope angle is scaled by speed and frame time; a 10 degree
                                // slope with SlopeRotationSpeed 1 and a 0.02 s frame gives 0.2.
                                _rotationY = Vector3.Angle(_navigation.transform.up, hit.normal) * SlopeRotationSpeed * Time.deltaTime;
                                // The sign flips when the character faces the way the surface
                                // normal leans, so it tilts the other way there.
                                if (Vector3.Dot(_navigation.transform.forward, hit.normal) > 0f)
                                {
                                    _rotationY *= -1f;
                                }
                            }

                            _navigation.Rotate(_rotationX, _rotationY);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Ends any active trip the same way an arrival does and drops a tap that has not been
        /// handled yet, so nothing restarts when the controller becomes active again.
        /// </summary>
        protected override void OnBecomeUnActive()
        {
            base.OnBecomeUnActive();

            if (_goToTarget)
            {
                _goToTarget = false;
                StopNavMeshAgent();
                _navPoint.SetActive(false);
                _navigation.ControlGUIPriority.LeaveFocus();

                if (OnEndMove != null)
                {
                    OnEndMove();
                }
            }

            if (_tapGestureRecognized)
            {
                _tapGestureRecognized = false;
                _tapGestureTouchPos = Vector2.zero;
            }
        }

        /// <summary>
        /// Destroys everything OnEnable and EnablePathfinding created and unhooks both event
        /// handlers before calling base.OnDisable last.
        /// </summary>
        protected override void OnDisable()
        {
            if (_navPoint != null)
            {
                Destroy(_navPoint);
                _navPoint = null;
            }

            if (_TargetMarker != null)
            {
                Destroy(_TargetMarker);
                _TargetMarker = null;
            }

            if (_clicToGoTapGesture != null)
            {
                if (_gestures != null)
                {
                    _gestures.Remove(_clicToGoTapGesture);
                }
                // The handler is removed before the component is destroyed, so no tap event can
                // reach onTap afterwards.
                _clicToGoTapGesture.StateChanged -= onTap;
                Destroy(_clicToGoTapGesture);
                _clicToGoTapGesture = null;
            }

            DestroyNavMeshAgent();

            Trace.unityLogCallback -= LogCallback;

            base.OnDisable();
        }

        #endregion

        #region Private methods

        /// <summary>
        /// Records the screen position of a tap once the gesture reaches Ended; later taps are
        /// ignored until GlobalUpdate has used the stored one.
        /// </summary>
        private void onTap(object sender, TouchScript.Events.GestureStateChangeEventArgs gestureStateChangeEventArgs)
        {
            // Taps that arrive while the component is disabled or lacks priority are dropped, not
            // queued.
            if (!enabled || !_canControl.CanBeUse())
            {
                return;
            }

            if (gestureStateChangeEventArgs.State == Gesture.GestureState.Ended)
            {
                if (!_tapGestureRecognized)
                {
                    _tapGestureRecognized = true;
                    TapGestureExtended gesture = sender as TapGestureExtended;
                    _tapGestureTouchPos = gesture.ScreenPosition;
                }
            }
        }

        /// <summary>
        /// Sends the agent to a destination; only when no trip is running is the agent first moved
        /// onto the character and enabled, so a new click during a trip just changes the target.
        /// </summary>
        private void SetNavMeshAgentDestination(Vector3 _destination)
        {
            if (_navMeshAgent != null)
            {
                if (!_goToTarget)
                {
                    _navMeshAgent.transform.position = _navigation.transform.position;
                    _navMeshAgent.transform.rotation = Quaternion.Euler(new Vector3(0, _navigation.transform.localRotation.eulerAngles.y, 0));
                    _navMeshAgent.enabled = true;
                }

                _navMeshAgent.updatePosition = true;
                _navMeshAgent.updateRotation = true;
                _navMeshAgent.SetDestination(_destination);
            }
        }

        /// <summary>
        /// Halts the agent only if it has a path and is still moving, but disables it in every case
        /// so it stops driving the character's position.
        /// </summary>
        private void StopNavMeshAgent()
        {
            if (_navMeshAgent != null)
            {
                if (_navMeshAgent.hasPath)
                {
                    if (_navMeshAgent.velocity.magnitude > 0f)
                    {
                        _navMeshAgent.Stop(true);
                    }
                }
                _navMeshAgent.enabled = false;
            }
        }

        /// <summary>
        /// Stops the agent like StopNavMeshAgent, then destroys the GameObject that
        /// EnablePathfinding created for it and clears the field.
        /// </summary>
        private void DestroyNavMeshAgent()
        {
            if (_navMeshAgent != null)
            {
                if (_navMeshAgent.hasPath)
                {
                    if (_navMeshAgent.velocity.magnitude > 0f)
                    {
                        _navMeshAgent.Stop(true);
                    }
                }
                Destroy(_navMeshAgent.gameObject);
                _navMeshAgent = null;
            }
        }

        /// <summary>
        /// Reports whether the user is driving the main controller right now; GlobalUpdate uses
        /// this to cancel a trip when StopOnUserControl is on.
        /// </summary>
        private bool UseMainController()
        {
            NavigationController mainController = _navigation.MainController;
            if (mainController == null)
            {
                return false;
            }

            // A main controller without priority never counts as in use, whatever the input.
            if (!mainController.CanControl.CanBeUse())
            {
                return false;
            }
            
            // With && binding tighter than ||, vertical input counts only while movement is not
            // locked, but horizontal input always counts.
            if ((Mathf.Abs(Input.GetAxis("Vertical")) > 0f) && !_navigation.LockMovement
                 || (Mathf.Abs(Input.GetAxis("Horizontal")) > 0f))
            {
                return true;
            }

            if (mainController.Gestures != null)
            {
                // Any enabled gesture of the main controller with at least one active touch counts
                // as user control.
                foreach (Gesture _gesture in mainController.Gestures)
                {
                    if (_gesture != null && _gesture.enabled)
                    {
                        if (_gesture.ActiveTouches != null)
                        {
                            if (_gesture.ActiveTouches.Count != 0)
                            {
                                return true;
                            }
                        }
                    }
                }
            }


            return false;
        }

        /// <summary>
        /// Matches the exact text and type of Unity's warning when an agent cannot be placed on a
        /// NavMesh and records the failure for EnablePathfinding.
        /// </summary>
        private void LogCallback(string logString, string stackTrace, LogType type)
        {
            if (logString == "Failed to create agent because there is no valid NavMesh" && type == LogType.Warning)
            {
                _agentCreationSuccessfull = false;
            }
        }

        #endregion
    }
}
