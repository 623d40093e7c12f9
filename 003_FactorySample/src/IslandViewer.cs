/*
 * Shows one island up close. Assigning an island moves its meshes onto the island camera's layer,
 * swaps the navigation camera for the island camera in ISLAND mode, and aims the orbit camera at
 * the island. Clearing the island puts every layer, parent, camera and mode back, then deactivates
 * the viewer. While an island is attached, Update follows the island's nearest point of interest
 * and passes its artwork to the artwork panel and the outliner quad. The Reach methods move the
 * orbit camera to a chosen point of interest and set a rotation flag, which a press clears, or in
 * the ARTWORK state the end of the camera transition.
 */
using UnityEngine;
using Landenor.Navigation;
using System.Collections.Generic;
using System.Linq;
 
public class IslandViewer : MonoBehaviour
{
	public Camera cameraIsland;
    public Transform cameraOrbitHandle;
    public float rotationSmooth = 2;
    public float dragRotateSensibility = 20;
    public float maxRotationSpeed = 180;

    /// <summary>
    /// In ILOT, Update follows the nearest point of interest. In ARTWORK, Update only watches for
    /// the end of an orbit-camera transition.
    /// </summary>
    public enum State
    {
        ILOT,
        ARTWORK,
    }

	protected Island 		_island;
	public Island island
	{
		get
		{
			return _island;
		}
		// Assigning always detaches the current island first, so swapping islands restores the old
		// island's layers, parents and camera before the new one is set up. Assigning null only
		// detaches.
		set
		{
            Detach();
			_island = value;
			Attach();
		}
	}
	
    /// <summary>
    /// Attach captures these values and Detach puts them back, so they describe one attached island
    /// at a time.
    /// </summary>
    protected Transform savedIslandParent = null;
    protected int savedIslandMeshLayer;
    protected int savedArtworksMeshesLayer;
    protected Quaternion savedCameraOrbitHandleLocalRotation = Quaternion.identity;

	protected Vector2		drag = Vector2.zero;
	protected bool			dragging = false;
	protected float			rotSpeed = 0;
    protected float         rotSpeedX = 0;
    /// <summary>
    /// The artwork last sent to the artwork panel. Attach and Detach reset it to null so that the
    /// next Update sends an artwork again.
    /// </summary>
    protected Artwork       currentNearestArtwork = null;
    /// <summary>
    /// Set when a Reach method moves the camera. Cleared by OnPress, or in the ARTWORK state by
    /// Update once the orbit camera is out of its transition.
    /// </summary>
    protected bool          rotatingTo = false;
    public bool             IsRotating { get { return rotatingTo; } }
    private Ilot.POI        _nearestPOI;
    public Ilot.POI         nearestPOI { get { return _nearestPOI; } }
    
    private Ilot.POI        _nextPOI;
    public Ilot.POI         nextPOI { get { return _nextPOI; } }


    protected State _state = State.ILOT;
    public State CurrentState { get { return _state; } }

    /// <summary>
    /// The camera object that was active before the island camera took over. Attach sets it and
    /// Detach reactivates it, so Detach relies on an earlier Attach.
    /// </summary>
    private GameObject _previousCameraObject = null;
    private NavigationManager.CameraMode _previousCameraMode;

    /// <summary>
    /// Resets the rotation speed and asks for the outliner quad, which stays hidden until a nearest
    /// artwork is known.
    /// </summary>
    public void OnEnable()
    {
        gameObject.SetActive(true);
        ShowArtworkOutlinerQuad(true);
        rotSpeed = 0;
    }

    public void OnDisable()
    {
        gameObject.SetActive(false);
        ShowArtworkOutlinerQuad(false);
    }

	private void Update()
	{
		// There is nothing to track without an attached island.
		if (_island == null) { return; }
        Ilot ilot = _island.handle.GetComponent<Ilot>();

        if (_state == State.ILOT)
        {
            // In ILOT state the panels follow whichever point of interest is nearest now. With no
            // point of interest the frame is skipped.
            Ilot.POI nearestPOI = ilot.GetNearest();

            if (nearestPOI == null) { return; }

            Artwork artwork = nearestPOI.artwork;

            // The panels are touched only when the nearest artwork changes, not every frame.
            if (artwork != currentNearestArtwork)
            {
                currentNearestArtwork = artwork;
                Main.Instance.uiPanelOeuvre.currentArtwork = currentNearestArtwork.inventoryNr;
                // If the panel's value reads null right after the assignment, a warning logs the
                // inventory number.
                if (Main.Instance.uiPanelOeuvre.currentArtwork == null)
                {
                    Debug.LogWarning("Havent found any artwork with invNr = " + currentNearestArtwork.inventoryNr);
                }
                ShowArtworkOutlinerQuad(true);
            }
        }
        else if (_state == State.ARTWORK)
        {
            // In ARTWORK state the rotation flag lasts until the orbit camera reports it is no
            // longer in transition.
            if (rotatingTo && !NavigationManager.Instance.GetCamera<NavigationCamera_Orbit>().IsInTransition)
            {
                rotatingTo = false;
            }
        }
    }

    /// <summary>
    /// Returns the island mesh plus every artwork mesh of its points of interest. The list is empty
    /// with no island, and holds only the island mesh when the handle has no Ilot or the Ilot's
    /// point list is null.
    /// </summary>
    public List<GameObject> GetOwnedGameObjects()
    {
        var res = new List<GameObject>();

        if (_island == null) { return res; }

        res.Add(_island.meshGameObject);

        Ilot ilot = _island.handle.GetComponent<Ilot>();
        if (ilot == null || ilot.pois == null) { return res; }

        foreach (var poi in ilot.pois)
        {
            Artwork artwork = poi.artwork;
            res.Add(artwork.meshGameObject);
        }
        return res;
    }

    /// <summary>
    /// The island field is already set by the property. The orbit handle rotation, layers and
    /// parent are saved before they change so that Detach can restore them.
    /// </summary>
    protected void Attach()
    {
        if (_island == null) { return; }
        drag = Vector2.zero;
        rotSpeed = 0;
        savedCameraOrbitHandleLocalRotation = cameraOrbitHandle.localRotation;

        ApplyIslandLayer(_island);
        savedIslandParent = _island.transform.parent;
        island.transform.parent = _island.meshGameObject.transform;
        // The viewer is reparented to the island at its local origin, so it moves with the island.
        transform.parent = _island.transform;
        transform.localPosition = Vector3.zero;

        Ilot ilot = _island.handle.GetComponent<Ilot>();
        // Turns on high-resolution textures for every artwork at once, skipping the distance check
        // StreamHighTexture would otherwise wait for.
        foreach (var poi in ilot.pois)
        {
            Artwork artwork = poi.artwork;
            artwork.meshGameObject.GetComponentsInChildren<StreamHighTexture>().ToList().ForEach(sht => { sht.highTextureEnabled = true; });
        }

        // The navigation camera is stored and hidden only when it differs from the stored one and
        // the state is not ARTWORK. Detach clears the stored camera, so the next Attach takes the
        // current one again.
        if (!NavigationManager.Instance.CameraObject.Equals(_previousCameraObject)
            && _state != State.ARTWORK)
        {
            _previousCameraObject = NavigationManager.Instance.CameraObject;
            _previousCameraObject.SetActive(false);
        }

        // On entering ISLAND mode, the previous mode is kept for Detach and the RTS camera is told
        // to save its position. The island camera starts at the current camera's pose, so the
        // switch does not jump.
        if (NavigationManager.Instance.CurrentCameraMode != NavigationManager.CameraMode.ISLAND)
        {
            _previousCameraMode = NavigationManager.Instance.CurrentCameraMode;
            NavigationManager.Instance.GetComponent<NavigationCamera_RTS>().Parameters.SavePosition = true;
            NavigationManager.Instance.CurrentCameraMode = NavigationManager.CameraMode.ISLAND;
            cameraIsland.transform.transform.position = NavigationManager.Instance.Camera.transform.position;
            cameraIsland.transform.transform.rotation = NavigationManager.Instance.Camera.transform.rotation;
            NavigationManager.Instance.CameraObject = cameraIsland.gameObject;
            NavigationManager.Instance.Camera = cameraIsland.camera;
        }

        // The orbit camera stays disabled while its target, bounds and initial pose change, and is
        // enabled again once all of them are set.
        var camOrbit = NavigationManager.Instance.GetCamera<NavigationCamera_Orbit>();
        camOrbit.Parameters.Target = _island.handle.transform;
        camOrbit.Parameters.BoundingGameObject = _island.handle.gameObject;
        camOrbit.Parameters.BoundingScale = _island.handle.GetComponent<Ilot>().boundingScale;
        camOrbit.enabled = false;

        // The new camera keeps the old camera's direction from the target but sits at a distance
        // equal to the length of the handle collider's bounds diagonal. Example: an old camera at
        // target + (0, 10, -10) with bounds size (3, 4, 0) gives radius 5, direction (0, 0.707,
        // -0.707), and a new position of target + (0, 3.54, -3.54).
        float radius = _island.handle.gameObject.collider.bounds.size.magnitude;
        Vector3 pos = _previousCameraObject.transform.position - camOrbit.TargetPosition;
        Vector3 normedPos = pos.normalized;
        Vector3 newCamPosition = camOrbit.TargetPosition + Vector3.Scale(normedPos, new Vector3(radius, radius, radius));
        // The up vector's Y is cos(asin(-y)), the horizontal length of the direction, which is
        // never negative.
        float asin = Mathf.Asin(-normedPos.y);
        Vector3 up = new Vector3(0, Mathf.Cos(asin), 0);
        Quaternion rot = Quaternion.LookRotation(-pos, up);
        camOrbit.SetInitialPosAndRot(newCamPosition, rot.eulerAngles);
        camOrbit.Parameters.StartZoom = Vector3.Distance(_island.handle.transform.position, newCamPosition);
        // The zoom limits widen when needed so the start distance lies inside them. For example, a
        // start of 5 with limits 8 to 50 lowers the minimum to 5.
        camOrbit.Parameters.ZoomMinimumDistance = Mathf.Min(camOrbit.Parameters.ZoomMinimumDistance, camOrbit.Parameters.StartZoom);
        camOrbit.Parameters.ZoomMaximumDistance = Mathf.Max(camOrbit.Parameters.ZoomMaximumDistance, camOrbit.Parameters.StartZoom);
        camOrbit.enabled = true;

        // Every attach starts in ILOT with no nearest artwork, so the quad stays hidden until the
        // next Update picks an artwork.
        _state = State.ILOT;
        currentNearestArtwork = null;
        ShowArtworkOutlinerQuad(false);
    }

    /// <summary>
    /// Undoes Attach in order: transform, layers, then camera. The island is cleared before the
    /// camera is restored, and deactivating the viewer last triggers OnDisable.
    /// </summary>
    protected void Detach()
    {
        if (_island == null) { return; }
        transform.parent = null;
        transform.localPosition = Vector3.zero;
        cameraOrbitHandle.localRotation = savedCameraOrbitHandleLocalRotation;

        _island.transform.parent = savedIslandParent;
        RestoreIslandLayer(_island);
        currentNearestArtwork = null;
        ShowArtworkOutlinerQuad(false);
        _island = null;

        NavigationManager.Instance.GetCamera<NavigationCamera_Orbit>().enabled = false;
        // Uses the camera object that Attach stored.
        _previousCameraObject.SetActive(true);
        NavigationManager.Instance.CameraObject = _previousCameraObject;
        NavigationManager.Instance.Camera = _previousCameraObject.camera;
        _previousCameraObject = null;
        NavigationManager.Instance.CurrentCameraMode = _previousCameraMode;

        gameObject.SetActive(false);
    }

    /// <summary>
    /// The target layer comes from the island camera's culling mask through MaskToLayer and is set
    /// on the whole island mesh tree and on every artwork mesh tree. The previous layers are saved
    /// first for RestoreIslandLayer.
    /// </summary>
    public void ApplyIslandLayer(Island island)
    {
        int layer = HelpersMath.MaskToLayer(cameraIsland.cullingMask);
        savedIslandMeshLayer = island.meshGameObject.layer;
        island.meshGameObject.layer = HelpersMath.MaskToLayer(cameraIsland.cullingMask);
        HelpersTransform.HelpersTransform.ParseTree(new HelpersTransform.HelpersTransform.GameObjectLayerSetter(layer), island.meshGameObject.transform);
        Ilot ilot = island.handle.GetComponent<Ilot>();
        foreach (var poi in ilot.pois)
        {
            Artwork artwork = poi.artwork;
            savedArtworksMeshesLayer = artwork.meshGameObject.layer;
            HelpersTransform.HelpersTransform.ParseTree(new HelpersTransform.HelpersTransform.GameObjectLayerSetter(layer), artwork.meshGameObject.transform);
        }
    }

    /// <summary>
    /// Restores the artwork trees first, then the island tree. Every artwork tree gets the one
    /// artwork layer value that ApplyIslandLayer saved.
    /// </summary>
    public void RestoreIslandLayer(Island island)
    {
        Ilot ilot = island.handle.GetComponent<Ilot>();
        foreach (var poi in ilot.pois)
        {
            Artwork artwork = poi.artwork;
            HelpersTransform.HelpersTransform.ParseTree(new HelpersTransform.HelpersTransform.GameObjectLayerSetter(savedArtworksMeshesLayer), artwork.meshGameObject.transform);
        }
        HelpersTransform.HelpersTransform.ParseTree(new HelpersTransform.HelpersTransform.GameObjectLayerSetter(savedIslandMeshLayer), island.meshGameObject.transform);
    }

	/// <summary>
	/// A press during a Reach rotation disables any TweenPosition on the orbit handle and ends the
	/// rotation. Every press or release also clears the stored drag, so an old delta does not carry
	/// over.
	/// </summary>
	public void OnPress(bool pressed)
	{
        if (rotatingTo)
        {
            if (cameraOrbitHandle.gameObject.GetComponent<TweenPosition>() != null)
            {
                cameraOrbitHandle.gameObject.GetComponent<TweenPosition>().enabled = false;
            }
            rotatingTo = false;
        }
		dragging = pressed;
		drag = Vector2.zero;
	}

	/// <summary>
	/// Keeps only the latest delta; deltas are not added up.
	/// </summary>
	public void OnDrag(Vector2 delta)
	{
        drag = delta;
	}

    /// <summary>
    /// The three Reach methods pass 0, 1 and -1 as the direction argument of Ilot.GetNextNearest.
    /// </summary>
    public void ReachNearestArtwork()
    {
        ReachNextNearestArtwork(0);
    }
    public void ReachPreviousNearestArtwork()
    {
        ReachNextNearestArtwork(1);
    }
    public void ReachNextNearestArtwork()
    {
        ReachNextNearestArtwork(-1);
    }

    /// <summary>
    /// Returns with no change when there is no island or GetNextNearest finds no point. Otherwise
    /// the orbit camera is retargeted to the point's artwork with the island bounds removed. It is
    /// placed at the point's position offset by the Ilot's world position, looking at the artwork
    /// with world up.
    /// </summary>
    protected void ReachNextNearestArtwork(int clockwise)
    {
        if (_island == null) { return; }


        Ilot ilot = _island.handle.GetComponent<Ilot>();

        float d; float a;

        _nextPOI = ilot.GetNextNearest(clockwise, out d, out a);

        if (_nextPOI == null) { return; }
        _nearestPOI = _nextPOI;

        dragging = false;

        rotatingTo = true;
        NavigationManager.Instance.GetCamera<NavigationCamera_Orbit>().Parameters.Target = _nearestPOI.artwork.transform;
        NavigationManager.Instance.GetCamera<NavigationCamera_Orbit>().Parameters.BoundingGameObject = null;
        // As in Attach, the orbit camera is disabled during the change and enabled after the new
        // pose and zoom are set.
        NavigationManager.Instance.GetCamera<NavigationCamera_Orbit>().enabled = false;

        // Example: a point position of (0, 0, 5) with the Ilot at (10, 0, 0) places the camera at
        // (10, 0, 5). An artwork at (10, 1, 0) then gives a look direction of (0, 1, -5) and a
        // start zoom of about 5.1.
        Vector3 newCamPosition = _nearestPOI.pos + ilot.transform.position;
        Vector3 pos = -newCamPosition + _nearestPOI.artwork.transform.position;
        float asin = Mathf.Asin(pos.normalized.y / Mathf.Sqrt(pos.normalized.x * pos.normalized.x + pos.normalized.z * pos.normalized.z));
        Vector3 up = Vector3.up;
        Quaternion rot = Quaternion.LookRotation(pos, up);
        NavigationManager.Instance.GetCamera<NavigationCamera_Orbit>().SetInitialPosAndRot(newCamPosition, rot.eulerAngles);
        NavigationManager.Instance.GetCamera<NavigationCamera_Orbit>().Parameters.StartZoom = Vector3.Distance(_nearestPOI.artwork.transform.position, newCamPosition);
        NavigationManager.Instance.GetCamera<NavigationCamera_Orbit>().enabled = true;

        // The quad is hidden while moving to the chosen artwork. The nearest-artwork field does
        // not change here.
        ShowArtworkOutlinerQuad(false);
    }

    /// <summary>
    /// The rendering camera is set even when hiding. The quad is shown only when asked for and a
    /// nearest artwork exists, framed around that artwork's mesh.
    /// </summary>
    protected void ShowArtworkOutlinerQuad(bool active)
    {
        UIPanelOutlinerQuad panel = Main.Instance.uiPanelOutlinerQuad;
        panel.renderingCamera = cameraIsland;

        if (!active || currentNearestArtwork == null)
        {
            panel.gameObject.SetActive(false); return;
        }

        panel.gameObject.SetActive(true);
        panel.boundingGameObject = currentNearestArtwork.meshGameObject;
    }
}
