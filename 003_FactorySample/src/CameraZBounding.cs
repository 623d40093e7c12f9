using UnityEngine;
using System.Collections;

using HelpersComponent;

/// <summary>
/// Restores or keeps the camera pose across disable and enable, depending on the reset and frozen
/// flags.
/// </summary>
[ExecuteInEditMode]
[RequireComponent(typeof(Camera))]
public class CameraZBounding : MonoBehaviour {
    public float boundingScale = 1.0f;
    public float speed = 1.0f;
    public Vector2 xRotationClamp = new Vector2(0, 45.0f);
    public GameObject boundingGameObject;

    protected bool _frozen;
    public bool frozen {
        get {
            return _frozen;
        }
        set {
            _frozen = value;
        }
    }

    // Custom copy of the attached Transform
    protected Vector3 originalLocalPosition = Vector3.zero;
    protected Quaternion originalLocalRotation = Quaternion.identity;

    // Custom copy of the attached Transform (used when a reset occurs)
    protected Vector3 savedLocalPosition = Vector3.zero;
    protected Quaternion savedLocalRotation = Quaternion.identity;

    // Are we initialized?
    protected bool initialized = false;

    // Did we set the orientation to identity?
    protected bool reset = false;


    #region IEnumerator methods with state implying script data

    private Vector3 _previousTargetCamPos;
    private Vector3 endTransitionPos = new Vector3();

    public float speedTransition = 1.0f;
    private float startTime;
    #endregion


    #region Component Behaviours

    /// <summary>
    /// The first enable captures the original pose. Later enables apply reset first, then frozen.
    /// </summary>
    public void OnEnable() {
        // Check if 1st pass
        if(!initialized) {
            initialized = true;

            // Save the transform
            originalLocalPosition = transform.localPosition;
            originalLocalRotation = transform.localRotation;
        }

        // reset is never cleared here, so once set, every later enable returns to the original
        // pose.
        if(reset) {
            transform.localPosition = originalLocalPosition;
            transform.localRotation = originalLocalRotation;
        }

        // Applied after the reset restore, so a saved frozen pose wins if both flags are set.
        if(frozen) {
            // Restore last verion values
            transform.localPosition = savedLocalPosition;
            transform.localRotation = savedLocalRotation;
        }
    }

    public void OnDisable() {
        // The pose is saved only while frozen; otherwise re-enabling keeps whatever the transform
        // holds.
        if(frozen) {
            // Save the current verion values
            savedLocalPosition = transform.localPosition;
            savedLocalRotation = transform.localRotation;
        }
    }

    private bool _previousIsRotating;
    private float journeyLength;

    #endregion


    // Reset the orientation
    public void Reset() {
        reset = true;
        frozen = false;
    }
}
