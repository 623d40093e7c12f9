// Stand-in for the NGUI 2 interaction scripts (UIImageButton, UIScrollBar, UIDraggablePanel, UIDragPanelContents, UIButtonMessage); their messages come from UICamera (the host's `send`).
using UnityEngine;

namespace NGUI
{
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
        bool mStarted;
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

        public void ResetPosition()
        {
            Record();
            transform.localPosition = mStartPosition;
            GetComponent<UIPanel>().clipRange = mStartClipRange;
        }
    }

    public class UIDragPanelContents : MonoBehaviour
    {
    }

    public class UIButtonMessage : MonoBehaviour
    {
        public GameObject target;
        public string functionName;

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
