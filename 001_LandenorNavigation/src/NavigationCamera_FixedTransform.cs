/*
 * Camera mode that holds the camera at a pose taken from the navigation manager's ForcedTarget and
 * ForcedViewPos. OnEnable computes that pose as the transition destination. When FollowIfMobile is
 * set, GlobalUpdate recomputes it every frame while control is available, so the camera tracks
 * moving transforms. With both transforms the camera sits at the view position looking at the
 * target. With only a target it is placed along the target's forward axis, and with only a view
 * position it copies that transform.
 */
using Landenor.Helpers;
using UnityEngine;
using TouchScript.Gestures;
using TouchScript.Events;

namespace Landenor.Navigation
{
    public class NavigationCamera_FixedTransform : NavigationCamera
    {
        public float CustomDistanceToTarget;
        public bool LookAtTargetFront;
        public bool FollowIfMobile;

        Transform _target;
        Transform _viewPos;

        protected override void OnEnable()
		{
            base.OnEnable(); 
            // Control state for this mode; Init takes its focus once the transition ends.
            _canControl = new PriorityManager.PriorityState("NavigationCamera_FixedTrCam", 9, 
				PriorityManager.PriorityState.Layer.User0, 
				PriorityManager.PriorityState.SameLevelAlreadyHere.Launch, 
				PriorityManager.PriorityState.HigherLevelAlreadyHere.Nothing, 
				PriorityManager.PriorityState.HigherLevelComming.Hide);

            _target = _navigation.ForcedTarget;
            _viewPos = _navigation.ForcedViewPos;
            // If neither transform is set, the initial pose keeps whatever values the fields
            // already held.
            if (_target != null && _viewPos != null)
            {
                _initialPos = _viewPos.position;
                _initialRot = Quaternion.LookRotation(_target.position - _viewPos.position, Vector3.up).eulerAngles;
                _initialForward = _target.position - _viewPos.position;
            }
            else if (_target != null)
            {
                // A CustomDistanceToTarget of 0 falls back to the manager's CameraDistance. For
                // example, 0 with a CameraDistance of 5 puts the camera 5 units behind the target.
                float distance = CustomDistanceToTarget != 0 ? CustomDistanceToTarget : _navigation.CameraDistance;
                if (!LookAtTargetFront)
                {
                    _initialPos = _target.position - _target.forward * distance;
                    _initialRot = Quaternion.LookRotation(_target.forward, _target.up).eulerAngles;
                }
                else
                {
                    // Front view: the camera sits ahead of the target and looks back along
                    // -forward.
                    _initialPos = _target.position + _target.forward * distance;
                    _initialRot = Quaternion.LookRotation(-_target.forward, _target.up).eulerAngles;
                }
                // Kept as the target's forward in both cases, even when the camera faces the
                // opposite way.
                _initialForward = _target.forward;
            }
            else if (_viewPos != null)
            {
                _initialPos = _viewPos.position;
                _initialRot = Quaternion.LookRotation(_viewPos.forward, _viewPos.up).eulerAngles;
                _initialForward = _viewPos.forward;
            }
        }
        override protected void Init()
        {
            base.Init();
            if (_canControl != null)
            {
                _canControl.TryTakeFocus();
            }
        }
        override protected void GlobalUpdate()
        {
            base.GlobalUpdate();
            if (FollowIfMobile && _canControl.CanBeUse())
            {
                // With neither transform set these zero defaults stay, which moves the camera to
                // the world origin with identity rotation.
                Vector3 newPos = Vector3.zero;
                Vector3 newRot = Vector3.zero;
                if (_target != null && _viewPos != null)
                {
                    newPos = _viewPos.position;
                    // Same look-at as in OnEnable, using world up so the camera does not roll with
                    // the target.
                    Quaternion rot = Quaternion.LookRotation(_target.position - _viewPos.position, Vector3.up);
                    newRot = rot.eulerAngles;
                }
                else if (_target != null)
                {
                    float distance = CustomDistanceToTarget != 0 ? CustomDistanceToTarget : _navigation.CameraDistance;
                    if (!LookAtTargetFront)
                    {
                        newPos = _target.position - _target.forward * distance;
                        Quaternion rot = Quaternion.LookRotation(_target.forward, _target.up);
                        newRot = rot.eulerAngles;
                    }
                    else
                    {
                        newPos = _target.position + _target.forward * distance;
                        Quaternion rot = Quaternion.LookRotation(-_target.forward, _target.up);
                        newRot = rot.eulerAngles;
                    }
                }
                else if (_viewPos != null)
                {
                    newPos = _viewPos.position;
                    newRot = Quaternion.LookRotation(_viewPos.forward, _viewPos.up).eulerAngles;
                }
                _navigation.CameraObject.transform.position = newPos;
                _navigation.CameraObject.transform.rotation = Quaternion.Euler(newRot);
            }
        }
    }
}
