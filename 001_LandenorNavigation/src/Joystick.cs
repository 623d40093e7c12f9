using UnityEngine;

namespace Landenor.Navigation
{
	/// <summary>
	/// Virtual joystick drawn by the GUITexture of its GameObject and driven by the screen touches
	/// (adaptation of the mobile joysticks of Unity's standard assets).
	/// As a joystick, the texture follows the finger within its own size; as a touch pad, the position is the move
	/// of the finger from where it touched the pad. position is in [-1, 1] on each axis.
	/// </summary>
	public class Joystick : MonoBehaviour
	{
		private class Boundary
		{
			public Vector2 min = Vector2.zero;
			public Vector2 max = Vector2.zero;
		}
		
		private static Joystick[]	joysticks;
		private static bool			enumeratedJoysticks	= false;
		private static float		tapTimeDelta		= 0.3f;
		
		public bool		touchPad;
		public Rect		touchZone;
		public bool		fadeGUI				= false;
		public float	fadeAlphaActive		= 0.15f;
		public float	fadeAlphaInactive	= 0.025f;
		public Vector2	deadZone			= Vector2.zero;
		public bool		normalize			= false;
		public Vector2	position;
		public int		tapCount;
		
		public bool isFingerDown { get { return (_lastFingerId != -1); } }
		
		private int			_lastFingerId		= -1;
		private float		_tapTimeWindow;
		private Vector2		_fingerDownPos;
		private GUITexture	_gui;
		private Rect		_defaultRect;
		private Boundary	_guiBoundary		= new Boundary();
		private Vector2		_guiTouchOffset;
		private Vector2		_guiCenter;
		
		#region MonoBehaviour implementation
		
		void Start()
		{
			_gui = GetComponent<GUITexture>();
			
			_defaultRect = _gui.pixelInset;
			_defaultRect.x += transform.position.x * Screen.width;
			_defaultRect.y += transform.position.y * Screen.height;
			transform.position = new Vector3(0.0f, 0.0f, transform.position.z);
			
			if (touchPad)
			{
				if (_gui.texture != null)
				{
					touchZone = _defaultRect;
				}
			}
			else
			{
				_guiTouchOffset.x	= _defaultRect.width * 0.5f;
				_guiTouchOffset.y	= _defaultRect.height * 0.5f;
				_guiCenter.x		= _defaultRect.x + _guiTouchOffset.x;
				_guiCenter.y		= _defaultRect.y + _guiTouchOffset.y;
				_guiBoundary.min.x	= _defaultRect.x - _guiTouchOffset.x;
				_guiBoundary.max.x	= _defaultRect.x + _guiTouchOffset.x;
				_guiBoundary.min.y	= _defaultRect.y - _guiTouchOffset.y;
				_guiBoundary.max.y	= _defaultRect.y + _guiTouchOffset.y;
			}
			
			Fade(false);
		}
		
		void Update()
		{
			if (!enumeratedJoysticks)
			{
				joysticks			= FindObjectsOfType(typeof(Joystick)) as Joystick[];
				enumeratedJoysticks	= true;
			}
			
			int count = Input.touchCount;
			
			if (_tapTimeWindow > 0.0f)
			{
				_tapTimeWindow -= Time.deltaTime;
			}
			else
			{
				tapCount = 0;
			}
			
			for (int i = 0; i < count; i++)
			{
				Touch touch 			= Input.GetTouch(i);
				Vector2 guiTouchPos		= touch.position - _guiTouchOffset;
				bool shouldLatchFinger	= (touchPad) ? touchZone.Contains(touch.position) : _gui.HitTest(touch.position);
				
				// Latch the finger if this is a new touch
				if (shouldLatchFinger && ((_lastFingerId == -1) || (_lastFingerId != touch.fingerId)))
				{
					if (touchPad)
					{
						_fingerDownPos = touch.position;
					}
					_lastFingerId = touch.fingerId;
					Fade(true);
					
					// Accumulate taps if it is within the time window
					if (_tapTimeWindow > 0.0f)
					{
						tapCount++;
					}
					else
					{
						tapCount		= 1;
						_tapTimeWindow	= tapTimeDelta;
					}
					
					// Tell other joysticks we've latched this finger
					foreach (Joystick j in joysticks)
					{
						if ((j != null) && (j != this))
						{
							j.LatchedFinger(touch.fingerId);
						}
					}
				}
				
				if (_lastFingerId == touch.fingerId)
				{
					if (touchPad)
					{
						position.x = Mathf.Clamp((touch.position.x - _fingerDownPos.x) / (touchZone.width / 2), -1, 1);
						position.y = Mathf.Clamp((touch.position.y - _fingerDownPos.y) / (touchZone.height / 2), -1, 1);
					}
					else
					{
						// Change the location of the joystick graphic to match where the touch is
						_gui.pixelInset = new Rect(Mathf.Clamp(guiTouchPos.x, _guiBoundary.min.x, _guiBoundary.max.x),
						                           Mathf.Clamp(guiTouchPos.y, _guiBoundary.min.y, _guiBoundary.max.y),
						                           _gui.pixelInset.width, _gui.pixelInset.height);
					}
					
					if ((touch.phase == TouchPhase.Ended) || (touch.phase == TouchPhase.Canceled))
					{
						Restart();
					}
				}
			}
			
			if (!touchPad)
			{
				// Get a value between -1 and 1 based on the joystick graphic location
				position.x = (_gui.pixelInset.x + _guiTouchOffset.x - _guiCenter.x) / _guiTouchOffset.x;
				position.y = (_gui.pixelInset.y + _guiTouchOffset.y - _guiCenter.y) / _guiTouchOffset.y;
			}
			
			// Adjust for dead zone
			float absoluteX = Mathf.Abs(position.x);
			float absoluteY = Mathf.Abs(position.y);
			
			if (absoluteX < deadZone.x)
			{
				position.x = 0.0f;
			}
			else if (normalize)
			{
				position.x = Mathf.Sign(position.x) * (absoluteX - deadZone.x) / (1.0f - deadZone.x);
			}
			
			if (absoluteY < deadZone.y)
			{
				position.y = 0.0f;
			}
			else if (normalize)
			{
				position.y = Mathf.Sign(position.y) * (absoluteY - deadZone.y) / (1.0f - deadZone.y);
			}
		}
		
		#endregion
		
		public void Enable()
		{
			gameObject.SetActive(true);
			enumeratedJoysticks = false;
		}
		
		public void Disable()
		{
			gameObject.SetActive(false);
			enumeratedJoysticks = false;
		}
		
		public void Restart()
		{
			_lastFingerId	= -1;
			position		= Vector2.zero;
			_fingerDownPos	= Vector2.zero;
			
			if (_gui != null)
			{
				_gui.pixelInset = _defaultRect;
				Fade(false);
			}
		}
		
		private void LatchedFinger(int fingerId)
		{
			// If another joystick has latched this finger, then we must release it
			if (_lastFingerId == fingerId)
			{
				Restart();
			}
		}
		
		private void Fade(bool active)
		{
			if (fadeGUI && (_gui != null))
			{
				Color color	= _gui.color;
				color.a		= (active) ? fadeAlphaActive : fadeAlphaInactive;
				_gui.color	= color;
			}
		}
	}
}
