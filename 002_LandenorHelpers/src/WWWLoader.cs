/*
 * Downloads one URL with WWW inside a coroutine run by a caller-supplied MonoBehaviour, then hands
 * itself to a callback whether the download failed or succeeded. The callback's return value
 * decides whether the WWW is disposed and cleared, so data must be read from www before returning
 * true.
 */
using System;
using System.Collections;
using UnityEngine;

namespace Landenor.Helpers
{
    public class WWWLoader
    {
        protected string                    url;
        protected WWW                       _www;
        public WWW                          www { get { return (_www); } }
        protected MonoBehaviour             resourceLoaderBehaviour;
        protected Func<WWWLoader, bool>     onResourceLoaded;

        public WWWLoader(string url, MonoBehaviour resourceLoaderBehaviour, Func<WWWLoader, bool> onResourceLoaded)
        {
            this.url = url;
            this.resourceLoaderBehaviour = resourceLoaderBehaviour;
            this.onResourceLoaded = onResourceLoaded;
        }

        public WWWLoader(WWW www, MonoBehaviour resourceLoaderBehaviour, Func<WWWLoader, bool> onResourceLoaded)
        {
            _www = www;
            this.url = www.url;
            this.resourceLoaderBehaviour = resourceLoaderBehaviour;
            this.onResourceLoaded = onResourceLoaded;
        }

        /// <summary>
        /// The url constructor gets its WWW here, created on the first Load; the WWW constructor
        /// passes in one that may already be running.
        /// </summary>
        public void Load()
        {
            if (_www == null)
            {
                _www = new WWW(url);
            }
            resourceLoaderBehaviour.StartCoroutine(AsyncLoad());
        }

        protected IEnumerator AsyncLoad()
        {
            Trace.Log(string.Format("Helpers.WWWLoader.AsyncLoad() Downloading resource from {0} ...", _www.url));
            yield return _www;

            if (_www.error != null)
            {
                Trace.Error(string.Format("Helpers.WWWLoader.AsyncLoad() Unable to download resource from {0} !\n{1}", _www.url, _www.error));
            }
            else
            {
                Trace.Log(string.Format("Helpers.WWWLoader.AsyncLoad() Successfully downloaded resource from {0}", _www.url));
            }
            bool disposeWWW = onResourceLoaded(this);
            if (disposeWWW == true)
            {
                _www.Dispose();
                _www = null;
            }
        }
    }
}
