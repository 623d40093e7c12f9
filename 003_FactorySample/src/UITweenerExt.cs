using UnityEngine;

/// <summary>
/// Copy of NGUI UITweener: the tween factor over the duration (Time.deltaTime), eased by the method, given to OnUpdate.
/// </summary>
public abstract class UITweenerExt : MonoBehaviour
{
    public enum Method
    {
        Linear,
        EaseIn,
        EaseOut,
        EaseInOut,
    }

    public Method method = Method.Linear;
    public float duration = 1f;
    public GameObject eventReceiver;
    public string callWhenFinished;

    float mFactor = 0f;

    void Update()
    {
        mFactor += (duration > 0f ? 1f / duration : 1000f) * Time.deltaTime;

        if (mFactor > 1f)
        {
            mFactor = 1f;
            Sample(mFactor);
            if (eventReceiver != null && !string.IsNullOrEmpty(callWhenFinished))
            {
                eventReceiver.SendMessage(callWhenFinished, this, SendMessageOptions.DontRequireReceiver);
            }
            enabled = false;
        }
        else
        {
            Sample(mFactor);
        }
    }

    public void Sample(float factor)
    {
        float val = Mathf.Clamp01(factor);

        if (method == Method.EaseIn)
        {
            val = 1f - Mathf.Sin(0.5f * Mathf.PI * (1f - val));
        }
        else if (method == Method.EaseOut)
        {
            val = Mathf.Sin(0.5f * Mathf.PI * val);
        }
        else if (method == Method.EaseInOut)
        {
            const float pi2 = Mathf.PI * 2f;
            val = val - Mathf.Sin(val * pi2) / pi2;
        }
        OnUpdate(val);
    }

    protected abstract void OnUpdate(float factor);

    static public T Begin<T>(GameObject go, float duration) where T : UITweenerExt
    {
        T comp = go.GetComponent<T>();
        if (comp == null)
        {
            comp = go.AddComponent<T>();
        }
        comp.duration = duration;
        comp.mFactor = 0f;
        comp.eventReceiver = null;
        comp.callWhenFinished = null;
        comp.enabled = true;
        return comp;
    }
}
