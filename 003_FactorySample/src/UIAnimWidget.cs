/*
 * Checks the attached UIWidget's color every frame and calls MarkAsChanged when the alpha or any
 * RGB channel differs from the values seen last frame. This means color edits made directly, such
 * as by an animation, get flagged on the widget.
 */
using UnityEngine;
 
[RequireComponent(typeof(NGUI.UIWidget))]
public class UIAnimWidget :MonoBehaviour
{
    protected NGUI.UIWidget mWidget;
    /// <summary>
    /// The cached channels start at 0, so the first Update marks the widget changed unless its
    /// color is fully transparent black.
    /// </summary>
    protected float _exAlpha;
    protected float _exColorR;
    protected float _exColorG;
    protected float _exColorB;
    #region АНИМАЦИЯ ИЗМЕНЕНИЯ ПРОЗРАЧНОСТИ И ЦВЕТА ВИДЖЕТА

    void Awake()
    {
        // RequireComponent keeps a UIWidget on this object, so the lookup can find one.
        if (mWidget == null)
            mWidget = gameObject.GetComponent<NGUI.UIWidget>();
    }
 
    void Update()
    {
        bool needUpdate = false;
        if (_exAlpha != mWidget.color.a)
        {
            _exAlpha = mWidget.color.a;
            needUpdate = true;
        }
        if (_exColorR != mWidget.color.r)
        {
            _exColorR = mWidget.color.r;
            needUpdate = true;
        }
        if (_exColorG != mWidget.color.g)
        {
            _exColorG = mWidget.color.g;
            needUpdate = true;
        }
        if (_exColorB != mWidget.color.b)
        {
            _exColorB = mWidget.color.b;
            needUpdate = true;
        }
        if (needUpdate)
            mWidget.MarkAsChanged();
    }
    #endregion
}
