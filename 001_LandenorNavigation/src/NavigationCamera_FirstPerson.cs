using Landenor.Helpers;
using UnityEngine;
using TouchScript.Gestures;
using TouchScript.Events;

namespace Landenor.Navigation
{
    /// <summary>
    /// First-person mode. The camera sits at the navigation position raised by CameraYOffset, plus
    /// head-bob offsets. Scrolling or pinching with a negative delta can switch to third person.
    /// </summary>
    public class NavigationCamera_FirstPerson : NavigationCamera
    {
        private Scale2DGesture _firstPersonScale2DGesture;
        private bool _scale2d;
        private float _scale2dDeltaScale;

        public bool ZoomOutSwitchToThirdPerson = true;

        public bool headbob = true;
        public float headBobFrequency = 1.5f; // Frequency of head motion durring walking 
        // bobbing settings
        public float headBobHeight = 0.3f; // Head motion Amplitude durring walking
        public float headBobSwayAngle = 0.5f; // Angle of head swaying from side to side
        public float headBobSideMovement = 0.05f; // Side to Side head movement
        public float bobHeightSpeedMultiplier = 0.3f; // Disregard this!
        public float bobStrideSpeedLengthen = 0.3f; // Disregard this, also!
        /* For jumping and landingh, it is probaby best to keep the springiness values below, to their defaults, as set earlier on.
         * bUt, if you wish to play around with it, here are the eaplanations: */
        public float jumpLandMove = 3.0f; // This sets how much the Head wll move up and down for Landing and jumping
        public float jumpLandTilt = 60.0f; // This is the Angle (tilt) of the head bob when Jumping and Landing
        private float springElastic = 1.1f; // When the head has to return to its original Central position after jumping/landing, the Elasticity of the spring to do so.
        private float springDampen = 0.8f; // The Velocity of the springing return
        private float springVelocityThreshold = 0.05f; // If the head has moved to the original central position at below this velocity... snap to the original position (also needed to work in unison with the settling threshold
        private float springPositionThreshold = 0.05f; // so that the springine has diminished so much, that we no longer need to take it into account (and set it to 0 to disable logic)

        //bob internals:
        private Quaternion headbobRot = Quaternion.identity;

        private Vector3 prevVelocity = Vector3.zero;

        private Vector3 originalLocalPos;

        private float headBobCycle;
        private float headBobFade;
        private float springPos;
        private float springVelocity;
        private Vector3 headbobPos;
        private Vector3 prevPosition;

        protected override void OnEnable()
        {
            base.OnEnable();
            // Set after base.OnEnable; OnDisable removes it from the PriorityManager.
            _canControl = new PriorityManager.PriorityState("NavigationCamera_FirstPerson", 5, PriorityManager.PriorityState.Layer.User0,
                PriorityManager.PriorityState.SameLevelAlreadyHere.Launch,
                PriorityManager.PriorityState.HigherLevelAlreadyHere.Nothing,
                PriorityManager.PriorityState.HigherLevelComming.Hide);

            // This is the pose the base transition moves the camera to, so it must be set before
            // the first LateUpdate.
            _initialPos = _navigation.transform.position + new Vector3(0.0f, _navigation.CameraYOffset, 0.0f);
            _initialRot = _navigation.transform.rotation.eulerAngles;

            if (headbob)
            {
                InitHeadBob();
            }
        }

        override protected void Init()
        {
            base.Init();
            if (_canControl != null)
            {
                _canControl.TryTakeFocus();
            }
            if (_navigation.HandlePlayerMeshVisibility)
            {
                _navigation.SetPlayerShowState(false);
            }

            //init zoom out gesture
            if (_navigation.TouchCamera != null)
            {
                // Starts disabled. OnBecomeActive enables it once this camera's control state can
                // be used.
                _firstPersonScale2DGesture = _navigation.TouchCamera.gameObject.AddComponent<Scale2DGesture>();
                _firstPersonScale2DGesture.enabled = false;
                _firstPersonScale2DGesture.StateChanged += OnScale2DStateChanged;
                _scale2d = false;
                _scale2dDeltaScale = 0;

                if (_gestures != null)
                {
                    _gestures.Add(_firstPersonScale2DGesture);
                }
            }
        }

        protected void InitHeadBob()
        {
            // Velocity for the bob is measured from this component's transform, not from the
            // camera object.
            originalLocalPos = transform.localPosition;
            prevPosition = transform.position;
        }

        protected override void GlobalUpdate()
        {
            base.GlobalUpdate();

            // Skipped when deltaTime is zero, because UpdateHeadBob divides by it.
            if (headbob && Time.deltaTime > 0.0f)
            {
                UpdateHeadBob();
            }

            // Position is rebuilt from the player each frame, so the bob offsets added next never
            // accumulate.
            _navigation.CameraObject.transform.position = _navigation.transform.position + new Vector3(0.0f, _navigation.CameraYOffset, 0.0f);
            _navigation.CameraObject.transform.position += headbobPos.x * _navigation.CameraObject.transform.right + headbobPos.y * _navigation.CameraObject.transform.up;
            _navigation.CameraObject.transform.rotation = _navigation.transform.rotation * headbobRot;

            if (CanSwitchToThirdPerson())
            {
                _navigation.CurrentCameraMode = NavigationManager.CameraMode.THIRD_PERSON;
            }
        }

        protected void UpdateHeadBob()
        {
            // Velocity comes from frame displacement. For example, 0.1 units over 0.02 s gives 5
            // units/s.
            Vector3 calcVelocity = (transform.position - prevPosition) / Time.deltaTime;

            Vector3 deltaVelocity = calcVelocity - prevVelocity;
            prevPosition = transform.position;
            prevVelocity = calcVelocity;

            // A sudden vertical velocity change, such as a jump or a landing, pushes the spring
            // the other way.
            springVelocity -= deltaVelocity.y;
            springVelocity -= springPos * springElastic;
            // The damping factor is applied once per frame, not scaled by deltaTime.
            springVelocity *= springDampen;
            springPos += springVelocity * Time.deltaTime;
            springPos = Mathf.Clamp(springPos, -0.3f, 0.3f);// Sets maximum clamp, so the head doesn't dip too low on landing.

            if (Mathf.Abs(springVelocity) < springVelocityThreshold && Mathf.Abs(springPos) < springPositionThreshold) // Settle the head if it has no momentum near the original center
            {
                springVelocity = 0.0f;
                springPos = 0.0f;
            }

            float speed = new Vector3(calcVelocity.x, 0, calcVelocity.z).magnitude;
            // Stride grows with speed, so the step rate grows less than linearly. At speed 5 the
            // stride is 2.5, and with frequency 1.5 the cycle advances about 1.33 per second.
            float stride = (1 + speed * (bobStrideSpeedLengthen));
            headBobCycle += (speed / stride) * (Time.deltaTime / headBobFrequency);

            float StepCycle1 = Mathf.Sin(headBobCycle * Mathf.PI * 2);
            // Quarter cycle ahead of StepCycle1. It drives the sway and side movement, once per
            // cycle.
            float StepCycle2 = Mathf.Sin(headBobCycle * Mathf.PI * 2 + Mathf.PI * 0.5f);
            // This gives 0.25*sin², which lies in 0..0.25 and peaks twice per cycle: one vertical
            // bob per step.
            StepCycle1 = 1.0f - (StepCycle1 * 0.5f + 1.0f);
            StepCycle1 *= StepCycle1;

            // Below 0.1 units/s of horizontal speed, the bob eases out; above it, the bob eases
            // in. The Lerp by deltaTime makes either change gradual.
            if (new Vector3(calcVelocity.x, 0, calcVelocity.z).magnitude < 0.1f)
            {
                headBobFade = Mathf.Lerp(headBobFade, 0.0f, Time.deltaTime);
            }
            else
            {
                headBobFade = Mathf.Lerp(headBobFade, 1.0f, Time.deltaTime);
            }
            float speedHeightFade = (1 + speed * bobHeightSpeedMultiplier);
            float xPos = -headBobSideMovement * StepCycle2 * headBobFade;
            // The spring offset from jumps and landings plus the step bob, which grows with speed.
            float yPos = (springPos * jumpLandMove) + StepCycle1 * headBobHeight * headBobFade * speedHeightFade;
            float xTilt = -springPos * jumpLandTilt;
            float zTilt = StepCycle2 * headBobSwayAngle * headBobFade;
            headbobPos = new Vector3(xPos, yPos, 0);
            headbobRot = Quaternion.Euler(xTilt, 0, zTilt);
        }

        void FixedUpdate()
        {
        }

        override protected void OnBecomeUnActive()
        {
            base.OnBecomeUnActive();
            // Releases the GUI focus taken at the start of a pinch; otherwise losing control
            // mid-pinch would leave it held.
            if (_scale2d)
            {
                _scale2d = false;
                _scale2dDeltaScale = 0;
                _navigation.ControlGUIPriority.LeaveFocus();
            }
        }

        bool CanSwitchToThirdPerson()
        {
            if (!ZoomOutSwitchToThirdPerson || !_canControl.CanBeUse())
            {
                return false;
            }

            return Input.GetAxis("Mouse ScrollWheel") < 0 || (_scale2d && _scale2dDeltaScale < 0);
        }

        override protected void OnDisable()
        {
            // The gesture is unsubscribed and destroyed before base.OnDisable clears the priority
            // states.
            if (_firstPersonScale2DGesture != null)
            {
                if (_gestures != null)
                {
                    _gestures.Remove(_firstPersonScale2DGesture);
                }

                _firstPersonScale2DGesture.StateChanged -= OnScale2DStateChanged;
                Destroy(_firstPersonScale2DGesture);
                _firstPersonScale2DGesture = null;
            }
            base.OnDisable();
        }

        void OnScale2DStateChanged(object sender, GestureStateChangeEventArgs gestureStateChangeEventArgs)
        {
            // Gesture events can still arrive while this component is disabled or lacks control;
            // those are ignored.
            if (!enabled || !_canControl.CanBeUse())
            {
                return;
            }

            if (!ZoomOutSwitchToThirdPerson)
            {
                return;
            }

            switch (gestureStateChangeEventArgs.State)
            {
                case Gesture.GestureState.Began:
                case Gesture.GestureState.Changed:
                    {
                        // GUI priority is held for as long as the pinch lasts and released on any
                        // end state.
                        _navigation.ControlGUIPriority.TryTakeFocus();
                        Scale2DGesture scale2DGesture = sender as Scale2DGesture;
                        _scale2d = true;
                        _scale2dDeltaScale = scale2DGesture.DeltaScale;
                    }
                    break;
                case Gesture.GestureState.Ended:
                case Gesture.GestureState.Failed:
                case Gesture.GestureState.Cancelled:
                    {
                        _scale2d = false;
                        _navigation.ControlGUIPriority.LeaveFocus();
                    }
                    break;
            }
        }
    }
}
