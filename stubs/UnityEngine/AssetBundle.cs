// Stand-in for UnityEngine.AssetBundle and WWW.assetBundle (Unity 4): a bundle file holds one image, its main asset a Texture2D named after the file.
using System.IO;

namespace UnityEngine
{
    public sealed class AssetBundle : Object
    {
        Object _mainAsset;

        internal AssetBundle(string url, byte[] data)
        {
            name = Path.GetFileNameWithoutExtension(url);
            Texture2D texture = new Texture2D(2, 2);
            if (texture.LoadImage(data))
            {
                texture.name = name;
                _mainAsset = texture;
            }
        }

        public Object mainAsset { get { return _destroyed ? null : _mainAsset; } }

        public void Unload(bool unloadAllLoadedObjects)
        {
            if (unloadAllLoadedObjects && _mainAsset != null)
            {
                Object.DestroyImmediate(_mainAsset);
            }
            _destroyed = true;
        }
    }

    public partial class WWW
    {
        public AssetBundle assetBundle
        {
            get
            {
                if (!isDone || error != null)
                {
                    return null;
                }
                return new AssetBundle(url, bytes);
            }
        }
    }
}
