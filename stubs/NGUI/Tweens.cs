// Stand-in for the NGUI 2 tweens (UITweener, TweenPosition, TweenColor): played over Time.deltaTime, then callWhenFinished is sent to eventReceiver.
using UnityEngine;

namespace NGUI
{
    public abstract class UITweener : MonoBehaviour
    {
        public enum Method
        {
            Linear,
            EaseIn,
            EaseOut,
            EaseInOut
        }

        public Method method = Method.Linear;
        public float duration = 1f;
        public GameObject eventReceiver;
        public string callWhenFinished;

        float mFactor = 0f;

        /// <summary>
        /// Plays only once forward and then disables itself, whereas NGUI's UITweener also has Loop
        /// and PingPong styles and can play in reverse.
        /// </summary>
        void Update()
        {
            mFactor += (duration > 0f ? 1f / duration : 1000f) * Time.deltaTime;
            if (mFactor > 1f)
            {
                mFactor = 1f;
                Sample(mFactor, true);
                if (eventReceiver != null && !string.IsNullOrEmpty(callWhenFinished))
                {
                    eventReceiver.SendMessage(callWhenFinished, this, SendMessageOptions.DontRequireReceiver);
                }
                enabled = false;
            }
            else
            {
                Sample(mFactor, false);
            }
        }

        public void Sample(float factor, bool isFinished)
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

        public static T Begin<T>(GameObject go, float duration) where T : UITweener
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

    public class TweenPosition : UITweener
    {
        public Vector3 from;
        public Vector3 to;

        protected override void OnUpdate(float factor)
        {
            transform.localPosition = from * (1f - factor) + to * factor;
        }

        public static TweenPosition Begin(GameObject go, float duration, Vector3 pos)
        {
            TweenPosition comp = UITweener.Begin<TweenPosition>(go, duration);
            comp.from = go.transform.localPosition;
            comp.to = pos;
            if (duration <= 0f)
            {
                comp.Sample(1f, true);
                comp.enabled = false;
            }
            return comp;
        }
    }

    public class TweenColor : UITweener
    {
        public Color from = Color.white;
        public Color to = Color.white;

        UIWidget mWidget;
        Material mMat;

        void Awake()
        {
            mWidget = GetComponentInChildren<UIWidget>();
            Renderer ren = renderer;
            if (ren != null)
            {
                mMat = ren.material;
            }
        }

        public Color color
        {
            get
            {
                if (mWidget != null) return mWidget.color;
                if (mMat != null) return mMat.color;
                return Color.black;
            }
            set
            {
                if (mWidget != null) mWidget.color = value;
                if (mMat != null) mMat.color = value;
            }
        }

        protected override void OnUpdate(float factor)
        {
            color = Color.Lerp(from, to, factor);
        }

        public static TweenColor Begin(GameObject go, float duration, Color color)
        {
            TweenColor comp = UITweener.Begin<TweenColor>(go, duration);
            comp.from = comp.color;
            comp.to = color;
            if (duration <= 0f)
            {
                comp.Sample(1f, true);
                comp.enabled = false;
            }
            return comp;
        }
    }
}
