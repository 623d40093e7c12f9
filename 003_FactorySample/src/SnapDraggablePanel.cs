using UnityEngine;

/// <summary>
/// Simple script that can be attached to a UIDraggablePanel that will snap elements to the center as the panel is dragged.
/// NOTE: It relies on the structure of the grid so UIGrid must be assigned.
/// </summary>

public class SnapDraggablePanel : MonoBehaviour
{
	public UIPanel uiDraggablePanel;
	public UIGridExt uiGrid;
	public int startSnapIndex;		// Snap to center this element on start
	protected int _currentSnapIndex;
	Vector3 startPosDrag;
	float	startTimeDrag;
	float	distDrag;
	float	timeDrag;
	public float minVelocityChange = 200;		// When dragging center panel, if the drag velocity is higher than this amount
	public float minDistChange = 40;			// and the drag distance is higher than this amount, snap next panel
	
	public int CurrentSnapIndex
	{
		get
		{
			return _currentSnapIndex;
		}
		set
		{
			_currentSnapIndex = value;
			ResetPosition();
		}
	}
	
	void Awake ()
	{
		_currentSnapIndex = startSnapIndex;
	}
	
	void Start()
	{
		ResetPosition();
	}

    public virtual void OnEnable()
    {
    }

    public virtual void OnDisable()
    {
    }
    #region МЕНЯЕМ КооРдиНаты ОкОшКи ИсХоДя из НаСтРоЙоК СеТкИ
	// Update is called once per frame
	public virtual void LateUpdate ()
	{
	    if (uiDraggablePanel != null)
		{
			// Runs in LateUpdate so it sees the panel position after this frame's drag or tween.
			// The clip range is shifted opposite to the panel's local offset, so the visible
			// window stays fixed while the content moves.
			Vector4 clipRange = uiDraggablePanel.clipRange;
			if (uiGrid.arrangement == UIGridExt.Arrangement.Horizontal) // Grid is horizontal
		    {
				clipRange.x = -uiDraggablePanel.transform.localPosition.x;
		    }
		    else // Grid is vertical
		    {
				clipRange.y = -uiDraggablePanel.transform.localPosition.y;
		    }
			uiDraggablePanel.clipRange = clipRange;
        }
	}
	#endregion
	
	public void OnPress(bool isDown)
	{
		if (enabled && gameObject.active)
		{
			if (uiDraggablePanel == null || uiGrid == null) return;
			if (isDown) // If pressed, save drag start data
			{
				startPosDrag 	= 	uiDraggablePanel.transform.localPosition;
				startTimeDrag	=	Time.time;
			}
			if (!isDown) // If not pressed, drage ended
			{
				// Both axes use the same sign rule: a positive distance means the content moved
				// toward earlier elements (right, or down), which snaps backwards.
				if (uiGrid.arrangement == UIGridExt.Arrangement.Horizontal) // check distance
					distDrag = uiDraggablePanel.transform.localPosition.x - startPosDrag.x;
				else
					distDrag = startPosDrag.y - uiDraggablePanel.transform.localPosition.y;
				timeDrag = Time.time - startTimeDrag;
				
				// If press and release fall in the same frame, timeDrag is 0. The velocity is then
				// infinite, or NaN when distDrag is also 0, and NaN fails the threshold test
				// below.
				float velocity = distDrag/timeDrag; // Velocity of change
				
				// If is changing quickly
				if (Mathf.Abs(velocity) > minVelocityChange && Mathf.Abs(distDrag) > minDistChange)
				{
					if (CanSnap(velocity > 0 ? -1 : 1)) // If is drag left to right, snap backwards, else forward
					{
						UpdateSnap(velocity > 0 ? -1 : 1);
					}
					else // can't snap so snap to center
					{
						// At the first or last element a flick cannot step, so it falls back to
						// the nearest element.
						_currentSnapIndex = GetClosestElement();
						// -1 means the grid has no children or no grid is set; the panel is left
						// where it is.
						if (_currentSnapIndex == -1)
							return;
						TweenPosition.Begin(uiDraggablePanel.gameObject, 0.2f, GetPanelPos(_currentSnapIndex)); // tween into position
					}
				}
				else // Else snap to closest element to center
				{
					_currentSnapIndex = GetClosestElement();
					if (_currentSnapIndex == -1)
						return;
					TweenPosition.Begin(uiDraggablePanel.gameObject, 0.2f, GetPanelPos(_currentSnapIndex)); // tween into position
				}
			}
		}		
	}
	
	

	

	
	/// <summary>
	/// Gets the index of a grid element with a certain transform (useful because UIGrid doesn't have this function)
	/// </summary>
	/// <returns>The element index.</returns>
	/// <param name="child">Child.</param>
	public int GetElementIndex(Transform child)
	{
		if (uiDraggablePanel == null || uiGrid == null)
			return -1;
		// The index comes from the child's position, not its sibling order. Example (horizontal,
		// cellWidth 100, cellHeight 50, maxPerLine 3): a child at (200, -50) gives column 2, row
		// 1, index 5. With maxPerLine 0 the row term drops out.
		int xPos = Mathf.RoundToInt(uiGrid.arrangement == UIGridExt.Arrangement.Horizontal ? child.localPosition.x/uiGrid.cellWidth : -child.localPosition.y/uiGrid.cellHeight);
		int yPos = Mathf.RoundToInt(uiGrid.arrangement == UIGridExt.Arrangement.Horizontal ? -child.localPosition.y/uiGrid.cellHeight : child.localPosition.x/uiGrid.cellWidth);
		return (yPos * uiGrid.maxPerLine) + xPos;
	}
	
	/// <summary>
	/// Gets an element with a grid index (useful because UIGrid doesn't have this function)
	/// </summary>
	/// <returns>The element.</returns>
	/// <param name="index">Index.</param>
	public Transform GetElement(int index)
	{
		if (uiDraggablePanel == null || uiGrid == null)
			return null;
		// A maxPerLine of 0 puts every element on a single line.
		int x = (uiGrid.maxPerLine == 0 ? index : index%uiGrid.maxPerLine);
		int y = (uiGrid.maxPerLine == 0 ? 0 : index/uiGrid.maxPerLine);
		Vector2 pos = (uiGrid.arrangement == UIGridExt.Arrangement.Horizontal ? 
			new Vector2(uiGrid.cellWidth * x, -uiGrid.cellHeight * y) : 
			new Vector2(uiGrid.cellWidth * y, -uiGrid.cellHeight * x));
		Transform bestElement = null;
		float bestDistance = float.MaxValue;
		// Takes the child nearest the expected slot, so slightly offset children still match.
		// Returns null when the grid is empty.
		foreach (Transform child in uiGrid.transform)
		{
			float dist = Vector2.Distance(new Vector2(child.localPosition.x, child.localPosition.y),pos);
			if (dist < bestDistance)
			{
				bestDistance = dist;
				bestElement = child;
			}
		}
		return bestElement;
	}
	
	/// <summary>
	/// Finds the closest element to the center of the draggable panel
	/// </summary>
	/// <returns>The closest element index</returns>
	protected int GetClosestElement()
	{
		if (uiDraggablePanel == null || uiGrid == null)
			return -1;
		int closestIndex = -1;
		float closestDist = float.MaxValue;

        foreach (Transform child in uiGrid.transform)
		{
			// Compares world positions, so this component's own transform marks the snap centre. z
			// is ignored.
			float dist = Vector2.Distance(new Vector2(child.position.x, child.position.y), transform.position);
			if (dist < closestDist)
			{
				closestDist = dist;
				closestIndex = GetElementIndex(child);
			}
		}
		return closestIndex;
	}
	
	/// <summary>
	/// Gets the panel's target position when snapping to a certain index
	/// </summary>
	/// <returns>The panel position.</returns>
	/// <param name="index">Index.</param>
	protected Vector3 GetPanelPos(int index)
	{
		if (uiDraggablePanel == null || uiGrid == null)
			return Vector3.zero;
		// Every caller sets _currentSnapIndex first, and the result is computed from that field.
		// Axes not written keep the panel's current value.
		Vector3 pos = uiDraggablePanel.transform.localPosition;
		if (uiGrid.arrangement == UIGridExt.Arrangement.Horizontal) // Grid is horizontal
		{
			if (uiGrid.maxPerLine == 0)
			{
				pos.x = _currentSnapIndex * -uiGrid.cellWidth;
			}
			else
			{
				// The panel moves opposite to the element's slot so the element lands at the
				// origin. Example (maxPerLine 3, cellWidth 100, cellHeight 50, index 5): x = -200,
				// y = 50.
				pos.x = (_currentSnapIndex % uiGrid.maxPerLine) * (-uiGrid.cellWidth);
				pos.y = ((int)(_currentSnapIndex / uiGrid.maxPerLine)) * uiGrid.cellHeight;
			}
		}
		else // Grid is vertical
		{
			if (uiGrid.maxPerLine == 0)
			{
				pos.y = _currentSnapIndex * uiGrid.cellHeight;
			}
			else
			{
				pos.y = (_currentSnapIndex % uiGrid.maxPerLine) * uiGrid.cellHeight;
				pos.x = ((int)(_currentSnapIndex / uiGrid.maxPerLine)) * (-uiGrid.cellWidth);
			}
		}
		return pos;
	}
	
	/// <summary>
	/// Snaps the panel back to its grid element center
	/// </summary>
	public void ResetPosition()
	{
		// Jumps without a tween. It is used on Start and whenever CurrentSnapIndex is assigned.
		uiDraggablePanel.transform.localPosition = GetPanelPos(_currentSnapIndex);
	}
	
	/// <summary>
	/// can i snap forward or backward?
	/// </summary>
	public bool CanSnap(int i)
	{
        // Valid indices are 0 to childCount - 1, so position-derived indices must be contiguous.
        return _currentSnapIndex + i >= 0 && _currentSnapIndex + i < uiGrid.transform.GetChildCount();
	}
	
	/// <summary>
	/// updates grid snapping
	/// </summary>
	public void UpdateSnap(int i)
	{
		if (!CanSnap(i))
			return;
		_currentSnapIndex += i;
		TweenPosition.Begin(uiDraggablePanel.gameObject, 0.2f, GetPanelPos(_currentSnapIndex)); // tween into position		
	}
    
}

/// <summary>
/// Drives the shared left/right buttons from Main.Instance so they show only when a step in that
/// direction is possible.
/// </summary>
public class SnapDraggablePanelWithLRButtons : SnapDraggablePanel
{
    protected int _lastGridCount;
    protected int _lastSnapIndexForLRButtons = -1;

    public override void OnEnable()
    {
        base.OnEnable();
        RegisterLRButtonsClickMethods();
        // -1 never equals a real index, so the next LateUpdate refreshes the buttons.
        _lastSnapIndexForLRButtons = -1;
        _lastGridCount = 0;
    }

    public override void OnDisable()
    {
        base.OnDisable();
        // Any exception while unbinding or hiding is swallowed, so disabling always completes.
        try
        {
            UnRegisterLRButtonsClickMethods();
            Main.Instance.uiPanelCommonWidgets.buttonLeft.Show(false);
            Main.Instance.uiPanelCommonWidgets.buttonRight.Show(false);
        }
        catch (System.Exception)
        {
        }
    }

    #region МЕНЯЕМ КооРдиНаты ОкОшКи ИсХоДя из НаСтРоЙоК СеТкИ
    public override void LateUpdate()
    {
        base.LateUpdate();
        RefreshLRButtons();
    }

    protected void RefreshLRButtons()
    {
        // Show is called only when the index or the child count changes, not every frame.
        if (_lastSnapIndexForLRButtons != _currentSnapIndex ||
            _lastGridCount != uiGrid.transform.childCount)
        {
            _lastSnapIndexForLRButtons = _currentSnapIndex;
            _lastGridCount = uiGrid.transform.childCount;
            Main.Instance.uiPanelCommonWidgets.buttonLeft.Show(_currentSnapIndex > 0);
            // With no children, neither button is shown: 0 > 0 and 0 < -1 are both false.
            Main.Instance.uiPanelCommonWidgets.buttonRight.Show(_currentSnapIndex < uiGrid.transform.childCount - 1);
        }
    }
    #endregion

    protected void RegisterLRButtonsClickMethods()
    {
        // Bound by method name, so renaming ClickLeftButton or ClickRightButton breaks the buttons
        // silently.
        Main.Instance.uiPanelCommonWidgets.buttonLeft.BindUIButtonMessage(gameObject, "ClickLeftButton");
        Main.Instance.uiPanelCommonWidgets.buttonRight.BindUIButtonMessage(gameObject, "ClickRightButton");
    }

    protected void UnRegisterLRButtonsClickMethods()
    {
        Main.Instance.uiPanelCommonWidgets.buttonLeft.BindUIButtonMessage(null, string.Empty);
        Main.Instance.uiPanelCommonWidgets.buttonRight.BindUIButtonMessage(null, string.Empty);
    }

    protected void ClickLeftButton()
    {
        UpdateSnap(-1);
        // Refreshes at once instead of waiting for LateUpdate.
        RefreshLRButtons();
    }

    protected void ClickRightButton()
    {
        UpdateSnap(1);
        RefreshLRButtons();
    }
}
