/*
 * Picks, among several NGUI widgets, the one whose local scale is the largest that still fits
 * within maxExtents. It exposes the choice as uiWidget and recomputes it every Update, in the
 * editor as well.
 */
using NGUI;
using UnityEngine;


[ExecuteInEditMode]
public class ApplyAdaptiveUIWidgets:MonoBehaviour {
    public UnityEngine.Vector2 maxExtents;
    public UIWidget[] adaptiveUIWidgets;
    
    public UIWidget uiWidget { get; protected set; }


    public void Update() {
        UpdateNow();
    }


    public void UpdateNow() {
        UseLargestUIWidget(maxExtents);
    }
 

    /// <summary>
    /// A candidate replaces the current best only if both its x and y exceed the best's. Example:
    /// with maxExtents (100,100) and scales A(80,60), B(90,50), C(120,40), the result is A, since C
    /// exceeds x and B's y does not beat 60. If nothing fits, the smallest-magnitude widget is
    /// used; an empty array leaves uiWidget null.
    /// </summary>
    protected void UseLargestUIWidget(UnityEngine.Vector2 maxExtents) {
        if (adaptiveUIWidgets == null) {
            return;
        }
        UnityEngine.Vector2 biggestScale = UnityEngine.Vector2.zero;
        this.uiWidget = null;
        UIWidget smallestUIWidget = null;
        for(int i = 0; i < adaptiveUIWidgets.Length; ++i) {
            UIWidget uiWidget = adaptiveUIWidgets[i];
            UnityEngine.Vector2 uiWidgetScale = new UnityEngine.Vector2(uiWidget.cachedTransform.localScale.x, uiWidget.cachedTransform.localScale.y);
            if (smallestUIWidget == null || uiWidgetScale.magnitude < new UnityEngine.Vector2(smallestUIWidget.cachedTransform.localScale.x, smallestUIWidget.cachedTransform.localScale.y).magnitude) {
                smallestUIWidget = uiWidget;
            }
            if (uiWidgetScale.x > maxExtents.x || uiWidgetScale.y > maxExtents.y) {
                continue;
            }
            if (uiWidgetScale.x > biggestScale.x && uiWidgetScale.y > biggestScale.y) {
                biggestScale = uiWidgetScale;
                this.uiWidget = uiWidget;
            }
        }
        if (this.uiWidget == null) {
            this.uiWidget = smallestUIWidget;
        }
    }
}
