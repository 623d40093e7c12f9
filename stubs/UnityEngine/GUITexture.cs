// Stand-in for UnityEngine.GUITexture (Unity 4): a screen-space texture placed by its transform and pixelInset; nothing is drawn.
namespace UnityEngine
{
    public sealed class GUITexture : Behaviour
    {
        public Texture texture { get; set; }
        public Rect pixelInset { get; set; }
        public Color color { get; set; } = new Color(0.5f, 0.5f, 0.5f, 0.5f);

        public bool HitTest(Vector3 screenPosition)
        {
            Vector3 p = transform.position, s = transform.lossyScale;
            Rect inset = pixelInset;
            float w = Screen.width * s.x, h = Screen.height * s.y;
            return new Rect(p.x * Screen.width - w * 0.5f + inset.x, p.y * Screen.height - h * 0.5f + inset.y, w + inset.width, h + inset.height).Contains(screenPosition);
        }
    }
}
