/*
 * Base camera mode component that drives the navigation manager's shared camera object. OnEnable
 * registers a transition priority state. On every enable except the very first across all
 * instances, it takes that focus and flags a transition. LateUpdate then either snaps the camera
 * or starts iTween move and rotate toward _initialPos and _initialRot. Once EndTransition clears
 * _isInTransition, LateUpdate calls GlobalUpdate each frame, which watches the control priority
 * state and toggles the registered gestures when its availability changes. Subclasses create
 * _canControl and set the initial pose in their OnEnable after calling the base.
 */
using System.Collections.Generic;
using Landenor.Helpers;
using UnityEngine;

namespace Landenor.Navigation
{
    public class NavigationCamera : MonoBehaviour
    {
        protected NavigationManager _navigation;
        protected PriorityManager.PriorityState _canControl;
        private bool _oldControlCanBeUse = false;
        private PriorityManager.PriorityState _transitionCamera;

        protected bool _isInTransition;
        protected bool _launchTransition = false;

        protected Vector3 _initialPos;
        protected Vector3 _initialRot;
        protected Vector3 _initialForward;

        protected List<TouchScript.Gestures.Gesture> _gestures;

        public PriorityManager.PriorityState CanControl { get { return _canControl; } }
        public bool IsInTransition { get { return _isInTransition; } }

        public List<TouchScript.Gestures.Gesture> Gestures { get { return _gestures; } }

        public delegate void EndTransitionCallback();
        public EndTransitionCallback OnEndTransition;
        /// <summary>
        /// Static, so it is shared by every camera mode instance. Only the first enable that sees
        /// it true skips the transition and defers Init to the next LateUpdate.
        /// </summary>
        static bool firstInit = true;
        private bool _initOnLateUpdate = false;

        protected virtual void OnEnable()
        {
            _navigation = NavigationManager.Instance;
            // Created on every enable and removed again in OnDisable, so each activation works
            // with a fresh state.
            _transitionCamera = new PriorityManager.PriorityState("Navigation_TransitionCamera", 7, PriorityManager.PriorityState.Layer.User0,
                PriorityManager.PriorityState.SameLevelAlreadyHere.Launch,
                PriorityManager.PriorityState.HigherLevelAlreadyHere.Nothing,
                PriorityManager.PriorityState.HigherLevelComming.Hide);

            if (_navigation != null && _navigation.CameraObject != null)
            {
                if (firstInit)
                {
                    firstInit = false;
                    _initOnLateUpdate = true;
                }
                else
                {
                    _transitionCamera.TryTakeFocus();
                    if (_navigation.DebugTraces)
                    {
                        Debug.Log("[NavigationCamera] OnEnable(): Launch transition");
                    }
                    _launchTransition = true;
                    _isInTransition = true;
                }
            }
            // Reset so that the first GlobalUpdate that sees control available fires
            // OnBecomeActive, even if the previous activation ended active.
            _oldControlCanBeUse = false;

            //init gestures
            if (_gestures == null)
            {
                _gestures = new List<TouchScript.Gestures.Gesture>();
            }
            // Cleared on each enable, since subclasses add their gestures again in Init, which
            // runs after the transition or on the first LateUpdate.
            _gestures.Clear();
        }

        virtual protected void Init()
        {
        }

        private void LateUpdate()
        {
            // Nothing runs while the navigation priority state is unavailable, not even the
            // deferred Init or the start of a pending transition.
            if (!_navigation.NavigationPriority.CanBeUse())
            {
                return;
            }

            if (_initOnLateUpdate)
            {
                _initOnLateUpdate = false;
                Init();
            }
            if (_launchTransition)
            {
                // Zero means no animation: the camera jumps to the target pose and EndTransition
                // runs in the same frame.
                if (_navigation.CameraTransitionTime == 0)
                {
                    _launchTransition = false;
                    _navigation.CameraObject.transform.position = _initialPos;
                    _navigation.CameraObject.transform.rotation = Quaternion.Euler(_initialRot);
                    EndTransition();
                }
                else
                {
                    float cameraTransitionTime;
                    // A positive time is used as is. A negative one derives the duration from
                    // distance and CameraTransitionSpeed: 10 units at speed 5 gives 2 seconds.
                    if (_navigation.CameraTransitionTime >= 0)
                        cameraTransitionTime = _navigation.CameraTransitionTime;
                    else
                        cameraTransitionTime = Mathf.Max(0, (_navigation.CameraObject.transform.position - _initialPos).magnitude / _navigation.CameraTransitionSpeed);
                    // On completion iTween sends EndCameraTransition to the navigation manager
                    // object. _isInTransition stays true, blocking GlobalUpdate, until
                    // EndTransition is called.
                    iTween.MoveTo(_navigation.CameraObject.gameObject, iTween.Hash(
                        "time", cameraTransitionTime,
                        "position", _initialPos,
                        "easeType", _navigation.CameraTransitionMoveEaseType,
                        "oncomplete", "EndCameraTransition",
                        "oncompletetarget", _navigation.gameObject));
                    // The rotation has no oncomplete and uses the same duration, so it finishes
                    // together with the move.
                    iTween.RotateTo(_navigation.CameraObject.gameObject, iTween.Hash(
                        "time", cameraTransitionTime,
                        "rotation", _initialRot,
                        "easeType", _navigation.CameraTransitionRotateEaseType
                        ));
                    _launchTransition = false;
                }
            }
            if (_navigation.CameraObject != null && !_isInTransition)
            {
                GlobalUpdate();
            }
        }

        virtual protected void GlobalUpdate()
        {
            // Edge detection: the hooks fire only when CanBeUse differs from the last seen value,
            // not every frame.
            if (_canControl != null && _oldControlCanBeUse != _canControl.CanBeUse())
            {
                if (_canControl.CanBeUse())
                {
                    OnBecomeActive();
                }
                else
                {
                    OnBecomeUnActive();
                }
                _oldControlCanBeUse = _canControl.CanBeUse();
            }
        }

        virtual protected void OnGUI()
        {
        }

        virtual protected void OnBecomeActive()
        {
            if (_gestures != null)
            {
                foreach (TouchScript.Gestures.Gesture gesture in _gestures)
                {
                    if (gesture != null)
                        gesture.enabled = true;
                }
            }
        }

        virtual protected void OnBecomeUnActive()
        {
            if (_gestures != null)
            {
                foreach (TouchScript.Gestures.Gesture gesture in _gestures)
                {
                    if (gesture != null)
                    gesture.enabled = false;
                }
            }
        }

        /// <summary>
        /// Removes both priority states from the manager when it still exists and nulls them, so
        /// OnEnable must run again before the next transition.
        /// </summary>
        virtual protected void OnDisable()
        {
            _initOnLateUpdate = false;
            if (_canControl != null)
            {
                if (PriorityManager.Instance != null)
                {
                    PriorityManager.Instance.RemovePriorityState(_canControl);
                }
                _canControl = null;
            }
            if (_transitionCamera != null)
            {
                if (PriorityManager.Instance != null)
                {
                    PriorityManager.Instance.RemovePriorityState(_transitionCamera);
                }
                _transitionCamera = null;
            }
        }

        /// <summary>
        /// Releases transition focus and notifies subscribers, then runs Init so the subclass can
        /// take control focus and set up its gestures.
        /// </summary>
        public void EndTransition()
        {
            _isInTransition = false;
            _transitionCamera.LeaveFocus();
            if (OnEndTransition != null)
            {
                OnEndTransition();
            }
            Init();
        }
    }
}
