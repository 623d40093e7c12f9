/*
 * Keeps one UIManager component, found in the scene by object name or created on first use of
 * main, which coordinates immediate-mode UI drawing. Callers register a UI group per owner object,
 * each holding a draw handler, a depth, an optional camera and a list of screen rects. OnGUI calls
 * the group handlers in ascending depth order, and GetUIContaining hit-tests the stored rects to
 * find the deepest owner under a point or rect. Update polls registered cameras and calls their
 * handlers when field of view or aspect changes. Static helpers anchor a rect of a given size
 * inside a parent or the screen.
 */
using System.Collections;
using UnityEngine;
namespace Landenor.Helpers {
	public class UIManager : MonoBehaviour {
		
		public static UIManager _main = null;
		/// <summary>
		/// Looks up a GameObject named "UIManager", creates it with the component attached by type
		/// name if absent, then caches the component in _main so later calls skip the search.
		/// </summary>
		public static UIManager main {
			get {
				if (_main == null) {
					GameObject _newGO = GameObject.Find("UIManager");
					if (_newGO == null) {
						_newGO = new GameObject("UIManager");
						_newGO.AddComponent("UIManager");
					}
					_main = (UIManager)_newGO.GetComponent("UIManager");
				}
				return (_main);
			}
		}
		
		public GUISkin guiSkin;
		protected GUISkin _cachedGuiSkin;
		/// <summary>
		/// The setter writes GUI.skin only when the value differs from the cache. OnGUI clears the
		/// cache at the start of each pass, so the first assignment in a pass always reaches
		/// GUI.skin.
		/// </summary>
		public GUISkin currentGuiSkin {
			get {
				return (_cachedGuiSkin);
			}
			set {
				if (_cachedGuiSkin != value) {
					_cachedGuiSkin = value;
					GUI.skin = _cachedGuiSkin;
				}
			}
		}
		
		/// <summary>
		/// Anchors the element inside the parent without clamping. For CENTER with a parent of
		/// 800x600 and an element of 200x100, x = 400 - 100 = 300 and y = 300 - 50 = 250. An
		/// element larger than the parent gets negative coordinates.
		/// </summary>
		public static Rect GetPositionInParent(ScreenPosition screenPosition, Vector2 parentSize, Vector2 elementSize) {
			Rect r = new Rect(0, 0, elementSize.x, elementSize.y);
			float ix = 0;
			float iy = 0;
			switch (screenPosition) {
				case ScreenPosition.TOPLEFT:
					ix = 0;
					iy = 0;
					break;
				
				case ScreenPosition.TOP:
					ix = parentSize.x / 2 - elementSize.x / 2;
					iy = 0;
					break;
				
				case ScreenPosition.TOPRIGHT:
					ix = parentSize.x - elementSize.x;
					iy = 0;
					break;
				
				case ScreenPosition.LEFT:
					ix = 0;
					iy = parentSize.y / 2 - elementSize.y / 2;
					break;
				
				case ScreenPosition.CENTER:
					ix = parentSize.x / 2 - elementSize.x / 2;
					iy = parentSize.y / 2 - elementSize.y / 2;
					break;
				
				case ScreenPosition.RIGHT:
					ix = parentSize.x - elementSize.x;
					iy = parentSize.y / 2 - elementSize.y / 2;
					break;
				
				case ScreenPosition.BOTTOMLEFT:
					ix = 0;
					iy = parentSize.y - elementSize.y;
					break;
				
				case ScreenPosition.BOTTOM:
					ix = parentSize.x / 2 - elementSize.x / 2;
					iy = parentSize.y - elementSize.y;
					break;
				
				case ScreenPosition.BOTTOMRIGHT:
					ix = parentSize.x - elementSize.x;
					iy = parentSize.y - elementSize.y;
					break;
			}
			r = new Rect(ix, iy, elementSize.x, elementSize.y);
			return (r);
		}
		
		/// <summary>
		/// The offset is applied after anchoring, so it shifts the anchored position rather than
		/// the parent.
		/// </summary>
		public static Rect GetPositionInParent(ScreenPosition screenPosition, Vector2 parentSize, Vector2 elementSize, Vector2 offset) {
			Rect r = GetPositionInParent(screenPosition, parentSize, elementSize);
			r.x += offset.x;
			r.y += offset.y;
			return (r);
		}
		
		/// <summary>
		/// Same anchoring as GetPositionInParent, but against Screen.width and Screen.height. Those
		/// are ints, so the halving is integer division: on an 801-pixel-wide screen, TOP with a
		/// 200-wide element gives x = 400 - 100 = 300.
		/// </summary>
		public static Rect GetScreenPosition(ScreenPosition screenPosition, Vector2 elementSize) {
			Rect r = new Rect(0, 0, elementSize.x, elementSize.y);
			float ix = 0;
			float iy = 0;
			switch (screenPosition) {
				case ScreenPosition.TOPLEFT:
					ix = 0;
					iy = 0;
					break;
				
				case ScreenPosition.TOP:
					ix = Screen.width / 2 - elementSize.x / 2;
					iy = 0;
					break;
				
				case ScreenPosition.TOPRIGHT:
					ix = Screen.width - elementSize.x;
					iy = 0;
					break;
				
				case ScreenPosition.LEFT:
					ix = 0;
					iy = Screen.height / 2 - elementSize.y / 2;
					break;
				
				case ScreenPosition.CENTER:
					ix = Screen.width / 2 - elementSize.x / 2;
					iy = Screen.height / 2 - elementSize.y / 2;
					break;
				
				case ScreenPosition.RIGHT:
					ix = Screen.width - elementSize.x;
					iy = Screen.height / 2 - elementSize.y / 2;
					break;
				
				case ScreenPosition.BOTTOMLEFT:
					ix = 0;
					iy = Screen.height - elementSize.y;
					break;
				
				case ScreenPosition.BOTTOM:
					ix = Screen.width / 2 - elementSize.x / 2;
					iy = Screen.height - elementSize.y;
					break;
				
				case ScreenPosition.BOTTOMRIGHT:
					ix = Screen.width - elementSize.x;
					iy = Screen.height - elementSize.y;
					break;
			}
			r = new Rect(ix, iy, elementSize.x, elementSize.y);
			return (r);
		}
		
		public static Rect GetScreenPosition(ScreenPosition screenPosition, Vector2 elementSize, Vector2 offset) {
			Rect r = GetScreenPosition(screenPosition, elementSize);
			r.x += offset.x;
			r.y += offset.y;
			return (r);
		}
		
		/// <summary>
		/// Polls every registered UICamera once per frame; a camera only notifies its handlers when
		/// its fov or aspect has changed since the last poll.
		/// </summary>
		public void Update() {
			if (uiCameras != null) {
				foreach (DictionaryEntry element in uiCameras) {
					UICamera uiCamera = (UICamera)element.Value;
					uiCamera.Update();
				}
			}
		}
		
		/// <summary>
		/// Orders groups by ascending depth, so OnGUI runs lower-depth handlers first.
		/// </summary>
		public class UIGroupDepthComparer : IComparer {
			public int Compare (object x, object y) {
				UIGroup groupX = ((UIGroup)x);
				UIGroup groupY = ((UIGroup)y);
				if (groupX.depth < groupY.depth) {
					return (-1);
				} else if (groupX.depth > groupY.depth) {
					return (1);
				}
				return (0);
			}
		}
		
		/// <summary>
		/// Per-owner record; rects holds boxed Rect values that GetUIContaining tests against.
		/// </summary>
		protected class UIGroup {
			public IHandler handler;
			public uint depth;
			public Camera camera;
			public ArrayList rects = new ArrayList();
			
			public UIGroup() {}
			
			public UIGroup(IHandler handler) {
				this.handler = handler;
			}
			
			public UIGroup(IHandler handler, uint depth) {
				this.handler = handler;
				this.depth = depth;
			}
			
			public UIGroup(IHandler handler, uint depth, Camera camera) {
				this.handler = handler;
				this.depth = depth;
				this.camera = camera;
			}
		}
		protected Hashtable uiGroups = new Hashtable();
		
		public float originalFov = 90;
		public float originalAspect = 320F / 240F;
		
		/// <summary>
		/// Remembers the camera's last fov and aspect. The constructor calls its first handler at
		/// once; after that, handlers run only from Update on a change.
		/// </summary>
		public class UICamera {
			public Camera camera;
			protected float lastFov;
			protected float lastAspect;
			public delegate void OnCameraUpdate(UICamera uiCamera);
			public ArrayList handlers = new ArrayList();
			
			public UICamera(Camera camera, OnCameraUpdate handler) {
				this.camera = camera;
				lastFov = camera.fieldOfView;
				lastAspect = camera.aspect;
				handlers.Add(handler);
				handler(this);
			}
			
			public void Update() {
				if (camera.fieldOfView != lastFov || camera.aspect != lastAspect) {
					lastFov = camera.fieldOfView;
					lastAspect = camera.aspect;
					foreach (OnCameraUpdate handler in handlers) {
						handler(this);
					}
				}
			}
		}
		protected Hashtable uiCameras = new Hashtable();
		
		/// <summary>
		/// A handler added to a camera that is already registered is not called immediately; it
		/// first runs at the next fov or aspect change.
		/// </summary>
		public void AddUICamera(Camera camera, UICamera.OnCameraUpdate handler) {
			if (uiCameras.Contains(camera)) {
				((UICamera)uiCameras[camera]).handlers.Add(handler);
			} else {
				uiCameras.Add(camera, new UICamera(camera, handler));
			}
		}
		
		/// <summary>
		/// Owners are Hashtable keys, compared by their Equals; registering the same owner twice
		/// throws.
		/// </summary>
		public void AddUIGroup(object owner, IHandler handler, uint depth) {
			if (uiGroups.Contains(owner)) {
				throw new System.Exception("UI group for " + owner + " already exist !");
			}
			uiGroups[owner] = new UIGroup(handler, depth);
		}
		
		public void AddUIGroup(object owner, IHandler handler, uint depth, Camera camera) {
			if (uiGroups.Contains(owner)) {
				throw new System.Exception("UI group for " + owner + " already exist !");
			}
			uiGroups[owner] = new UIGroup(handler, depth, camera);
		}
		
		/// <summary>
		/// Removing an unregistered owner throws instead of being ignored.
		/// </summary>
		public void RemoveUIGroup(object owner) {
			if (!uiGroups.Contains(owner)) {
				throw new System.Exception("UI group for " + owner + " not found !");
			}
			uiGroups.Remove(owner);
		}
		
		/// <summary>
		/// Clears only the hit-test rects; the handler, depth and camera stay registered.
		/// </summary>
		public void ResetUIGroup(object owner) {
			if (!uiGroups.Contains(owner)) {
				throw new System.Exception("UI group for " + owner + " not found !");
			}
			((UIGroup)uiGroups[owner]).rects.Clear();
		}
		
		public void AddRect(object owner, Rect rect) {
			if (!uiGroups.Contains(owner)) {
				throw new System.Exception("UI group for " + owner + " not found !");
			}
			((UIGroup)uiGroups[owner]).rects.Add(rect);
		}
		
		/// <summary>
		/// No existence check: for an unknown owner the Hashtable returns null and reading camera
		/// throws a NullReferenceException.
		/// </summary>
		public Camera GetUIGroupCamera(object owner) {
			return ((UIGroup)uiGroups[owner]).camera;
		}
		
		/// <summary>
		/// The group values are copied into a new list before sorting, so the Hashtable itself is
		/// never reordered. Groups with a null handler are skipped but stay registered.
		/// </summary>
		public void OnGUI() {
			_cachedGuiSkin = null;
			ArrayList orderedUiGroups = new ArrayList(uiGroups.Values);
			orderedUiGroups.Sort(new UIGroupDepthComparer());
			foreach (UIGroup uiGroup in orderedUiGroups) {
				if (uiGroup.handler != null) {
					uiGroup.handler.OnDrawUI();
				}
			}
		}
		
		public object GetUIContaining(Vector2 point) {
			return (GetUIContaining(new Vector3(point.x, point.y)));
		}
		
		/// <summary>
		/// Hashtable enumeration order is unspecified, but a group is only tested when its depth is
		/// at least the best found so far. With groups A at depth 2 and B at depth 5 both
		/// containing the point, B wins in either order. Equal depths go to whichever is enumerated
		/// later. Returns null when no rect contains the point.
		/// </summary>
		public object GetUIContaining(Vector3 point) {
			uint highestDepth = 0;
			object result = null;
			foreach (DictionaryEntry element in uiGroups) {
				UIGroup uiGroup = ((UIGroup)element.Value);
				if (uiGroup.depth >= highestDepth || result == null) {
					foreach (Rect rect in uiGroup.rects) {
						if (rect.Contains(point)) {
							highestDepth = uiGroup.depth;
							result = element.Key;
							break;
						}
					}
				}
			}
			return (result);
		}
		
		/// <summary>
		/// The rect counts as contained only if both its top-left corner and its last pixel fit in
		/// one stored rect. For a rect at 10,10 of size 20x20, the points tested are (10,10) and
		/// (29,29).
		/// </summary>
		public object GetUIContaining(Rect rect) {
			uint highestDepth = 0;
			object result = null;
			foreach (DictionaryEntry element in uiGroups) {
				UIGroup uiGroup = ((UIGroup)element.Value);
				if (uiGroup.depth >= highestDepth || result == null) {
					foreach (Rect uiRect in uiGroup.rects) {
						if (uiRect.Contains(new Vector2(rect.x, rect.y)) && uiRect.Contains(new Vector2(rect.x + rect.width - 1, rect.y + rect.height - 1))) {
							highestDepth = uiGroup.depth;
							result = element.Key;
							break;
						}
					}
				}
			}
			return (result);
		}
		
		public enum ScreenPosition {
			TOPLEFT,
			TOP,
			TOPRIGHT,
			LEFT,
			CENTER,
			RIGHT,
			BOTTOMLEFT,
			BOTTOM,
			BOTTOMRIGHT
		}
		
		/// <summary>
		/// Drops the cached reference, so the next read of main searches for or creates the object
		/// again.
		/// </summary>
		public static void StaticReset() {
			_main = null;
		}
		
		public interface IHandler {
			void OnDrawUI();
		}
		
		public bool iPhoneKeyboardIsModal = true;
	}
}
