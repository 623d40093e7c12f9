// Stand-in for the NGUI 2 interaction scripts (UIImageButton, UIScrollBar, UIDraggablePanel, UIDragPanelContents, UIButtonMessage); their messages come from UICamera (the host's `send`).
using UnityEngine;

namespace NGUI
{
    /// <summary>
    /// Empty here, whereas NGUI's UIImageButton swaps its target sprite among normal, hover and
    /// pressed sprites.
    /// </summary>
    public class UIImageButton : MonoBehaviour
    {
    }

    public class UIScrollBar : MonoBehaviour
    {
        [SerializeField] float mScroll = 0f;

        public float scrollValue
        {
            get { return mScroll; }
            set { mScroll = Mathf.Clamp01(value); }
        }
    }

    [RequireComponent(typeof(UIPanel))]
    public class UIDraggablePanel : MonoBehaviour
    {
        public UIScrollBar horizontalScrollBar;

        bool mStarted;
        float mScroll = -1f;
        Vector3 mStartPosition;
        Vector4 mStartClipRange;

        void Awake()
        {
            Record();
        }

        void Record()
        {
            if (!mStarted)
            {
                mStarted = true;
                mStartPosition = transform.localPosition;
                mStartClipRange = GetComponent<UIPanel>().clipRange;
            }
        }

        // Keeps the bar and the panel in step: the bar shows where the view is over the content's widgets, setting the bar moves the panel.
        void LateUpdate()
        {
            if (horizontalScrollBar == null)
            {
                return;
            }
            float min = float.MaxValue, max = float.MinValue;
            foreach (UIWidget w in GetComponentsInChildren<UIWidget>())
            {
                float x = transform.InverseTransformPoint(w.cachedTransform.position).x, half = w.cachedTransform.localScale.x * 0.5f;
                min = Mathf.Min(min, x - half);
                max = Mathf.Max(max, x + half);
            }
            float view = mStartClipRange.z, room = max - min - view, origin = mStartClipRange.x + mStartPosition.x - view * 0.5f;
            if (room <= 0f)
            {
                return;
            }
            float left = origin - transform.localPosition.x;
            if (mScroll >= 0f && horizontalScrollBar.scrollValue != mScroll)
            {
                left = min + horizontalScrollBar.scrollValue * room;
                transform.localPosition = new Vector3(origin - left, transform.localPosition.y, transform.localPosition.z);
            }
            horizontalScrollBar.scrollValue = (left - min) / room;
            mScroll = horizontalScrollBar.scrollValue;
        }

        public void ResetPosition()
        {
            Record();
            transform.localPosition = mStartPosition;
            GetComponent<UIPanel>().clipRange = mStartClipRange;
        }
    }

    /// <summary>
    /// Empty here, whereas NGUI's UIDragPanelContents forwards press and drag events to its
    /// UIDraggablePanel.
    /// </summary>
    public class UIDragPanelContents : MonoBehaviour
    {
    }

    public class UIButtonMessage : MonoBehaviour
    {
        public GameObject target;
        public string functionName;

        /// <summary>
        /// Only a click sends here, whereas NGUI's UIButtonMessage has a trigger setting that can
        /// also fire on hover, press, release or double-click.
        /// </summary>
        void OnClick()
        {
            if (enabled)
            {
                Send();
            }
        }

        void Send()
        {
            if (string.IsNullOrEmpty(functionName))
            {
                return;
            }
            if (target == null)
            {
                target = gameObject;
            }
            target.SendMessage(functionName, gameObject, SendMessageOptions.DontRequireReceiver);
        }
    }
}
