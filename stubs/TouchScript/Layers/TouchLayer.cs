// Stand-in for TouchScript.Layers.TouchLayer (TouchScript 3.x): a named layer that finds the object a touch lands on; registers itself with the TouchManager.
using UnityEngine;

namespace TouchScript.Layers
{
    public abstract class TouchLayer : MonoBehaviour
    {
        public string Name;

        protected virtual void Awake()
        {
            TouchManager.Instance.AddLayer(this);
        }

        protected virtual void OnDestroy()
        {
            if (TouchManager.instance != null)
            {
                TouchManager.instance.RemoveLayer(this);
            }
        }

        internal abstract Transform Hit(Vector2 position);
    }
}
