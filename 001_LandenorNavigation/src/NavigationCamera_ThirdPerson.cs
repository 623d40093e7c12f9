/*
 * Places the navigation camera on an arm behind and above the navigation object, shortened where a
 * raycast hits CollisionLayerMask. OnEnable builds the priority state and records the starting arm
 * position and rotation; Init takes focus and can show the player mesh; GlobalUpdate moves the
 * camera on each call.
 */
using Landenor.Helpers;
using UnityEngine;

namespace Landenor.Navigation
{
    public class NavigationCamera_ThirdPerson : NavigationCamera
    {
        // Layers the camera arm is shortened against
        public LayerMask CollisionLayerMask = -1;

        protected override void OnEnable()
        {
            base.OnEnable();
            _canControl = new PriorityManager.PriorityState("NavigationCamera_ThirdPerson", 5, PriorityManager.PriorityState.Layer.User0,
                PriorityManager.PriorityState.SameLevelAlreadyHere.Launch,
                PriorityManager.PriorityState.HigherLevelAlreadyHere.Nothing,
                PriorityManager.PriorityState.HigherLevelComming.Hide);

            _initialPos = GetArmPosition();
            _initialRot = _navigation.transform.rotation.eulerAngles;
        }

        override protected void Init()
        {
            base.Init();
            if (_canControl != null)
            {
                // Focus is only requested when a priority state exists.
                _canControl.TryTakeFocus();
            }
            if (_navigation.HandlePlayerMeshVisibility)
            {
                _navigation.SetPlayerShowState(true);
            }
        }

        protected override void GlobalUpdate()
        {
            base.GlobalUpdate();

            _navigation.CameraObject.transform.position = GetArmPosition();
            // The camera copies the object's rotation, so it faces the same way from behind.
            _navigation.CameraObject.transform.rotation = _navigation.transform.rotation;
        }

        Vector3 GetArmPosition()
        {
            Vector3 head = _navigation.transform.position + new Vector3(0.0f, _navigation.CameraYOffset, 0.0f);
            Vector3 back = _navigation.transform.rotation * Vector3.back;
            float distance = _navigation.CameraDistance;

            RaycastHit hit;
            // Back is a rotated unit vector, so a hit at 3 with CameraDistance 5 puts the camera
            // at the hit point, 3 units from head.
            if (Physics.Raycast(head, back, out hit, distance, CollisionLayerMask.value))
            {
                distance = hit.distance;
            }
            return head + back * distance;
        }
    }
}
