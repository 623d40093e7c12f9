// Stand-in for the NGUI 2 widgets (UIWidget, UILabel, UISprite, UITexture), UIPanel and UIAtlas: their state and layout; nothing is drawn.
using UnityEngine;

namespace NGUI
{
    public abstract class UIWidget : MonoBehaviour
    {
        [SerializeField] Color mColor = Color.white;
        Transform mTrans;
        protected bool mChanged = true;

        public Color color
        {
            get { return mColor; }
            set { if (!mColor.Equals(value)) { mColor = value; mChanged = true; } }
        }

        public Transform cachedTransform { get { if (mTrans == null) mTrans = transform; return mTrans; } }

        public virtual void MarkAsChanged()
        {
            mChanged = true;
        }
    }

    public class UILabel : UIWidget
    {
        [SerializeField] string mText = "";

        public string text
        {
            get { return mText; }
            set { mText = value ?? ""; }
        }
    }

    public class UISprite : UIWidget
    {
        [SerializeField] string mSpriteName;

        public string spriteName
        {
            get { return mSpriteName; }
            set { mSpriteName = value; }
        }
    }

    public class UITexture : UIWidget
    {
        [SerializeField] Material mMat;

        public Material material
        {
            get { return mMat; }
            set { mMat = value; }
        }

        public void MakePixelPerfect()
        {
            Texture tex = mMat != null ? mMat.mainTexture : null;
            if (tex != null)
            {
                cachedTransform.localScale = new Vector3(tex.width, tex.height, 1f);
            }
        }
    }

    public class UIPanel : MonoBehaviour
    {
        [SerializeField] Vector4 mClipRange = Vector4.zero;

        public Vector4 clipRange
        {
            get { return mClipRange; }
            set { mClipRange = value; }
        }
    }

    /// <summary>
    /// Empty here, whereas NGUI's UIAtlas holds the atlas material and its list of sprites.
    /// </summary>
    public class UIAtlas : MonoBehaviour
    {
    }
}
