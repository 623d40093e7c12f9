/*
 * Turns an on-screen four-button pad into walking and turning for the navigation component. Touch
 * events from TouchManager press and release the buttons. Each button remembers the touch id that
 * pressed it, and only that touch can release it. MoveUpdate and LookAtUpdate read the pressed
 * flags each frame. OnGUI draws the pad from the same rectangles that UpdatePadSize recomputes
 * every GlobalUpdate. Both input handling and drawing stop while CheckGUIStyles finds a texture
 * missing.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Landenor.Helpers;
using TouchScript;
using TouchScript.Events;
using TouchScript.Gestures;

namespace Landenor.Navigation
{
	public class NavigationController_DirPad : NavigationController
	{
		/// <summary>
		/// Forward/backward speed, multiplied by the navigation's GlobalWalkSpeed; up and down only
		/// change its sign.
		/// </summary>
		public float WalkSpeed = 5.0f;
		/// <summary>
		/// Turn amount per LookAtUpdate, multiplied by the navigation's GlobalRotationSpeed.
		/// </summary>
		public float RotationSpeed = 1.0f;
		
		/// <summary>
		/// Inspector settings for the pad. Each button's size comes from the width and height of
		/// its normal background texture. Its position is relative to the pad's background and is
		/// scaled like the background itself.
		/// </summary>
		[Serializable]
		public class GUIParams
		{
			public Texture2D BackgroundTexture;
			public GUIStyle UpButtonStyle;
			public GUIStyle DownButtonStyle;
			public GUIStyle LeftButtonStyle;
			public GUIStyle RightButtonStyle;
			public Vector2 UpButtonRelativePosition;
			public Vector2 DownButtonRelativePosition;
			public Vector2 LeftButtonRelativePosition;
			public Vector2 RightButtonRelativePosition;
			/// <summary>
			/// Reference resolution. Pad size and positions scale by the real screen size divided
			/// by these values.
			/// </summary>
			public float  ResizeBaseScreenWidth = 1280;
			public float  ResizeBaseScreenHeight = 1024;
			public bool   KeepRatio = true;
		}
		/// <summary>
		/// Movement and turning need this state usable as well as _canControl; GlobalUpdate holds
		/// it only while a tracked touch is on the pad.
		/// </summary>
		public GUIParams GuiParams;
		
		private PriorityManager.PriorityState _focusPrioState;
		/// <summary>
		/// Touches that began inside the pad background, keyed by touch id; touches that start
		/// elsewhere are never tracked.
		/// </summary>
		private Dictionary<int, TouchPoint> _touches;
		private bool _isOver = false;
		private bool _up = false;
		private bool _down = false;
		private bool _left = false;
		private bool _right = false;
		/// <summary>
		/// Id of the touch that owns each pressed button, or -1 when the button is released.
		/// </summary>
		private int _upTouchId = -1;
		private int _downTouchId = -1;
		private int _leftTouchId = -1;
		private int _rightTouchId = -1;
		/// <summary>
		/// _rectBg is in GUI screen coordinates; the four button rects are relative to _rectBg's
		/// origin, because OnGUI draws them inside a group.
		/// </summary>
		private Rect _rectBg;
		private Rect _rectTop;
		private Rect _rectBottom;
		private Rect _rectLeft;
		private Rect _rectRight;
		/// <summary>
		/// Copied from the navigation only in OnEnable.
		/// </summary>
		private bool _lockMovement = false;
		/// <summary>
		/// Lets CheckGUIStyles log a missing texture once; it is reset to true on each enable.
		/// </summary>
		private bool _showDebugLog = true;	
		
		protected override void OnEnable()
		{
			base.OnEnable();
			
			_canControl = new PriorityManager.PriorityState("NavigationController_DirPad", 6, PriorityManager.PriorityState.Layer.Control
															, PriorityManager.PriorityState.SameLevelAlreadyHere.Wait
															, PriorityManager.PriorityState.HigherLevelAlreadyHere.Wait
															, PriorityManager.PriorityState.HigherLevelComming.Hide
															, false);
			_canControl.TryTakeFocus();
			_focusPrioState = new PriorityManager.PriorityState("NavigationController_DirPad_Focus", 6, PriorityManager.PriorityState.Layer.Control
															, PriorityManager.PriorityState.SameLevelAlreadyHere.Wait
															, PriorityManager.PriorityState.HigherLevelAlreadyHere.Wait
															, PriorityManager.PriorityState.HigherLevelComming.Hide);
			
			// Clears everything left over from an earlier enable, so no button starts out pressed.
			if (_touches == null)
				_touches = new Dictionary<int, TouchPoint>();
			_touches.Clear();
			_isOver = _up = _down = _left = _right = false;
			_upTouchId = _downTouchId = _leftTouchId = _rightTouchId = -1;
			
			_lockMovement = _navigation.LockMovement;
			_showDebugLog = true;
			
			_rectBg = _rectTop = _rectBottom = _rectLeft = _rectRight = new Rect(0,0,0,0);
			UpdatePadSize();
			
			// Without a TouchManager the pad is still drawn, but nothing can press its buttons.
			if (TouchManager.Instance != null)
			{
				TouchManager.Instance.TouchesBegan += onTouchesBegan;
				TouchManager.Instance.TouchesEnded += onTouchesEnded;
				TouchManager.Instance.TouchesMoved += onTouchesMoved;
				TouchManager.Instance.TouchesCancelled += onTouchesCancelled;
			}
		}
		
		protected override void GlobalUpdate ()
		{
			base.GlobalUpdate();
			
			// Recomputed every frame so that a resolution change moves and rescales the pad.
			UpdatePadSize();
			if (_isOver)
				_focusPrioState.TryTakeFocus();
			else
				_focusPrioState.LeaveFocus();
		}
		
		protected override void MoveUpdate()
		{
			base.MoveUpdate();
			
			// Up and down are never both set, because onTouchesBegan presses one only while the
			// other is free. With GlobalWalkSpeed 1 and WalkSpeed 5, up gives a local z of 5 and
			// down gives -5.
			if (!_lockMovement
				&& _canControl.CanBeUse() && _focusPrioState.CanBeUse())
			{
				if (_up)
					_moveDirection = new Vector3(0, 0, _navigation.GlobalWalkSpeed * WalkSpeed);
				else if (_down)
					_moveDirection = new Vector3(0, 0, - _navigation.GlobalWalkSpeed * WalkSpeed);
				else
					_moveDirection = Vector3.zero;
				
				// Transform from local to world space.
				_moveDirection = _navigation.transform.TransformDirection(_moveDirection);
				
				// Drops the vertical part so that a tilted transform cannot lift or sink the
				// character while gravity applies.
				if (_navigation.ApplyGravity)
					_moveDirection.y = 0;
				
				_navigation.Move(_moveDirection);
			}
		}
		
		protected override void LookAtUpdate()
		{
			base.LookAtUpdate();
			
			// Only yaw is driven here. Left is negative and right positive, and the pitch passed
			// is always 0.
			if (_canControl.CanBeUse() && _focusPrioState.CanBeUse())
			{
				if (_left)
					_rotationX = -_navigation.GlobalRotationSpeed * RotationSpeed;
				else if (_right)
					_rotationX = _navigation.GlobalRotationSpeed * RotationSpeed;
				else
					_rotationX = 0.0f;
				
				_navigation.Rotate(_rotationX, 0);
			}
		}
		
		protected override void OnGUI()
		{
			base.OnGUI();
			
			// Nothing is drawn without control, so touch handling and drawing are gated the same
			// way.
			if (!_canControl.CanBeUse())
				return;
			
			if (!CheckGUIStyles())
				return;
			
			// Coordinates inside the group start at _rectBg's corner, which is why the button
			// rects are stored relative to it.
			GUI.BeginGroup(_rectBg);
				GUI.DrawTexture(new Rect(0,0,_rectBg.width, _rectBg.height), GuiParams.BackgroundTexture);
				
				// A pressed button shows its style's active background; otherwise it shows the
				// normal one.
				if (_up)
					GUI.DrawTexture(_rectTop, GuiParams.UpButtonStyle.active.background);
				else
					GUI.DrawTexture(_rectTop, GuiParams.UpButtonStyle.normal.background);
				if (_down)
					GUI.DrawTexture(_rectBottom, GuiParams.DownButtonStyle.active.background);
				else
					GUI.DrawTexture(_rectBottom, GuiParams.DownButtonStyle.normal.background);
				if (_left)
					GUI.DrawTexture(_rectLeft, GuiParams.LeftButtonStyle.active.background);
				else
					GUI.DrawTexture(_rectLeft, GuiParams.LeftButtonStyle.normal.background);
				if (_right)
					GUI.DrawTexture(_rectRight, GuiParams.RightButtonStyle.active.background);
				else
					GUI.DrawTexture(_rectRight, GuiParams.RightButtonStyle.normal.background);
			GUI.EndGroup();
		}

		protected override void OnBecomeUnActive ()
		{
			// Drops all tracked touches and pressed buttons, so movement does not keep running
			// from a touch whose end arrives later.
			base.OnBecomeUnActive ();
			
			if (_focusPrioState.CanBeUse())
				_focusPrioState.LeaveFocus();
			
			_touches.Clear();
			_isOver = _up = _down = _left = _right = false;
			_upTouchId = _downTouchId = _leftTouchId = _rightTouchId = -1;
		}
		
		protected override void OnDisable()
		{
			// Unsubscribes before the base disable so handlers never run on a disabled controller.
			if (TouchManager.Instance != null)
			{
				TouchManager.Instance.TouchesBegan -= onTouchesBegan;
				TouchManager.Instance.TouchesEnded -= onTouchesEnded;
				TouchManager.Instance.TouchesMoved -= onTouchesMoved;
				TouchManager.Instance.TouchesCancelled -= onTouchesCancelled;
			}
			
			// The focus state is created again in OnEnable, so it is removed from the manager here
			// and the reference is dropped.
			if (_focusPrioState != null)
			{
				if (PriorityManager.Instance != null)
					PriorityManager.Instance.RemovePriorityState(_focusPrioState);
				_focusPrioState = null;
			}
			
			base.OnDisable();
		}
		
		void onTouchesBegan(object sender, TouchEventArgs e)
		{
			if (!enabled || !_canControl.CanBeUse())
				return;
			
			if (!CheckGUIStyles())
				return;
			
			// A touch is tracked only if it starts inside the pad background. Touches that start
			// outside are ignored later by the moved and ended handlers.
			foreach (TouchPoint t in e.TouchPoints)
			{
				// oldGui.y = Screen.height - newGui.y
				Vector2 press = new Vector2(t.Position.x, Screen.height - t.Position.y);
				// press is in GUI coordinates. Subtracting the pad's corner below converts it to
				// the button rects' group-relative space.
				if (_rectBg.Contains(press))
				{
					_touches.Add(t.Id, t);
					
					if (!_isOver)
						_isOver = true;
					
					// dans le bouton du haut
					if (!_up && !_down && _rectTop.Contains(press - new Vector2(_rectBg.x, _rectBg.y)))
					{
						_up = true;
						_upTouchId = t.Id;
					}
					
					// dans le bouton du bas
					if (!_down && !_up && _rectBottom.Contains(press - new Vector2(_rectBg.x, _rectBg.y)))
					{
						_down = true;
						_downTouchId = t.Id;
					}
					
					// dans le bouton de gauche
					if (!_left && !_right && _rectLeft.Contains(press - new Vector2(_rectBg.x, _rectBg.y)))
					{
						_left = true;
						_leftTouchId = t.Id;
					}
					
					// dans le bouton de droite
					if (!_right && !_left && _rectRight.Contains(press - new Vector2(_rectBg.x, _rectBg.y)))
					{
						_right = true;
						_rightTouchId = t.Id;
					}
				}
			}
		}

		/// <summary>
		/// Only releases buttons. Sliding a finger onto another button does not press it, because
		/// presses happen only in onTouchesBegan.
		/// </summary>
		void onTouchesMoved(object sender, TouchEventArgs e)
		{
			if (!enabled || !_canControl.CanBeUse())
				return;
			
			if (!CheckGUIStyles())
				return;
			
			foreach (TouchPoint t in e.TouchPoints)
			{
				TouchPoint oldT;
				if (_touches.TryGetValue(t.Id, out oldT))
				{
					_touches[t.Id] = t;
					
					// oldGui.y = Screen.height - newGui.y
					Vector2 press = new Vector2(t.Position.x, Screen.height - t.Position.y);
					// A touch dragged off the background stops being tracked. When it was the last
					// one, _isOver clears and GlobalUpdate gives up the focus state.
					if (_isOver && !_rectBg.Contains(press))
					{
						_touches.Remove(t.Id);
						if (_touches.Count == 0)
							_isOver = false;
					}
					
					// dans le bouton du haut
					if (_upTouchId == t.Id && _up)
						if (!_rectTop.Contains(press - new Vector2(_rectBg.x, _rectBg.y)) || !_rectBg.Contains(press))
						{
							_up = false;
							_upTouchId = -1;
						}
					
					// dans le bouton du bas
					if (_downTouchId == t.Id && _down)
						if (!_rectBottom.Contains(press - new Vector2(_rectBg.x, _rectBg.y)) || !_rectBg.Contains(press))
						{
							_down = false;
							_downTouchId = -1;
						}
					
					// dans le bouton de gauche
					if (_leftTouchId == t.Id && _left)
						if (!_rectLeft.Contains(press - new Vector2(_rectBg.x, _rectBg.y)) || !_rectBg.Contains(press))
						{
							_left = false;
							_leftTouchId = -1;
						}
					
					// dans le bouton de droite
					if (_rightTouchId == t.Id && _right)
						if (!_rectRight.Contains(press - new Vector2(_rectBg.x, _rectBg.y)) || !_rectBg.Contains(press))
						{
							_right = false;
							_rightTouchId = -1;
						}
				}
			}
		}

		/// <summary>
		/// Touches not in _touches, such as ones dropped for leaving the pad, are skipped.
		/// </summary>
		void onTouchesEnded(object sender, TouchEventArgs e)
		{
			if (!enabled || !_canControl.CanBeUse())
				return;
			
			if (!CheckGUIStyles())
				return;
			
			foreach (TouchPoint t in e.TouchPoints)
			{
				TouchPoint oldT;
				if (_touches.TryGetValue(t.Id, out oldT))
				{
					_touches.Remove(t.Id);
					// The pad counts as touched until the last tracked touch ends.
					if (_isOver && _touches.Count == 0)
						_isOver = false;
					
					// dans le bouton du haut
					if (_upTouchId == t.Id && _up)
					{
						_up = false;
						_upTouchId = -1;
					}
					
					// dans le bouton du bas
					if (_downTouchId == t.Id && _down)
					{
						_down = false;
						_downTouchId = -1;
					}
					
					// dans le bouton de gauche
					if (_leftTouchId == t.Id && _left)
					{
						_left = false;
						_leftTouchId = -1;
					}
					
					// dans le bouton de droite
					if (_rightTouchId == t.Id && _right)
					{
						_right = false;
						_rightTouchId = -1;
					}
				}
			}
		}
		
		/// <summary>
		/// A cancelled touch is handled exactly like a lifted one, so buttons never stay stuck
		/// after a cancel.
		/// </summary>
		void onTouchesCancelled (object sender, TouchEventArgs e)
		{
			onTouchesEnded(sender, e);
		}
						
		private void UpdatePadSize()
		{
			if (!CheckGUIStyles())
				return;
			
			Vector2 ratio;
			
			// KeepRatio uses the mean of both axis ratios. For 1920x1080 against 1280x1024, that
			// is (1.5 + 1.0546875) / 2 = 1.27734375. Without it, x uses 1.5 and y uses 1.0546875,
			// which stretches the pad.
			if (!GuiParams.KeepRatio)
			{
				ratio.x = Screen.width / GuiParams.ResizeBaseScreenWidth;
				ratio.y = Screen.height / GuiParams.ResizeBaseScreenHeight;
			}
			else
				ratio.x = ratio.y = ((Screen.width / GuiParams.ResizeBaseScreenWidth) + (Screen.height / GuiParams.ResizeBaseScreenHeight)) / 2;
			
			float width = GuiParams.BackgroundTexture.width * ratio.x;
			float height = GuiParams.BackgroundTexture.height * ratio.y;
			// The background is centred horizontally and sits on the bottom edge. For a 256x256
			// texture at ratio 1.27734375 on 1920x1080, it becomes 327x327 at (796.5, 753).
			_rectBg = new Rect((Screen.width - width) / 2, Screen.height - height, width, height);
			
			// Button rects are relative to the background and use the same ratio, so the buttons
			// stay aligned with the background art at any resolution.
			_rectTop = new Rect(GuiParams.UpButtonRelativePosition.x * ratio.x, GuiParams.UpButtonRelativePosition.y * ratio.y, 
								GuiParams.UpButtonStyle.normal.background.width * ratio.x, GuiParams.UpButtonStyle.normal.background.height * ratio.y);
			
			_rectBottom = new Rect(GuiParams.DownButtonRelativePosition.x * ratio.x, GuiParams.DownButtonRelativePosition.y * ratio.y, 
								GuiParams.DownButtonStyle.normal.background.width * ratio.x, GuiParams.DownButtonStyle.normal.background.height * ratio.y);
			
			_rectLeft = new Rect(GuiParams.LeftButtonRelativePosition.x * ratio.x, GuiParams.LeftButtonRelativePosition.y * ratio.y, 
								GuiParams.LeftButtonStyle.normal.background.width * ratio.x, GuiParams.LeftButtonStyle.normal.background.height * ratio.y);
			
			_rectRight = new Rect(GuiParams.RightButtonRelativePosition.x * ratio.x, GuiParams.RightButtonRelativePosition.y * ratio.y, 
								GuiParams.RightButtonStyle.normal.background.width * ratio.x, GuiParams.RightButtonStyle.normal.background.height * ratio.y);
		}
		
		/// <summary>
		/// Returns false at the first missing texture, which makes drawing, sizing and touch
		/// handling bail out. Only the first failure after an enable is logged.
		/// </summary>
		private bool CheckGUIStyles()
		{
			if (GuiParams.BackgroundTexture == null)
			{
				if (_showDebugLog)
				{
					Trace.Error("Navigation", "[NavigationController_DirPad]: Pad's background texture is missing !");
					_showDebugLog = false;
				}
				return false;
			}
			
			// A button needs both textures, because OnGUI switches between normal and active and
			// UpdatePadSize reads the normal one's size.
			if (GuiParams.UpButtonStyle.normal.background == null || GuiParams.UpButtonStyle.active.background == null)
			{
				if (_showDebugLog)
				{
					Trace.Error("Navigation", "[NavigationController_DirPad]: Pad's up button style is not correctly set: at least 1 texture is missing !");
					_showDebugLog = false;
				}
				return false;
			}
			
			if (GuiParams.DownButtonStyle.normal.background == null || GuiParams.DownButtonStyle.active.background == null)
			{
				if (_showDebugLog)
				{
					Trace.Error("Navigation", "[NavigationController_DirPad]: Pad's down button style is not correctly set: at least 1 texture is missing !");
					_showDebugLog = false;
				}
				return false;
			}
			
			if (GuiParams.LeftButtonStyle.normal.background == null || GuiParams.LeftButtonStyle.active.background == null)
			{
				if (_showDebugLog)
				{
					Trace.Error("Navigation", "[NavigationController_DirPad]: Pad's left button style is not correctly set: at least 1 texture is missing !");
					_showDebugLog = false;
				}
				return false;
			}
			
			if (GuiParams.RightButtonStyle.normal.background == null || GuiParams.RightButtonStyle.active.background == null)
			{
				if (_showDebugLog)
				{
					Trace.Error("Navigation", "[NavigationController_DirPad]: Pad's right button style is not correctly set: at least 1 texture is missing !");
					_showDebugLog = false;
				}
				return false;
			}
			
			return true;
		}		
	}
}
