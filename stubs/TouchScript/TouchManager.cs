// Stand-in for TouchScript.TouchManager (TouchScript 3.x): takes the host's touches, finds their target through the layers, feeds the gestures on the target and its parents, and raises the touch events.
using System;
using System.Collections.Generic;
using TouchScript.Events;
using TouchScript.Gestures;
using TouchScript.Layers;
using UnityEngine;

namespace TouchScript
{
    public class TouchManager : MonoBehaviour
    {
        internal static TouchManager instance;

        public static TouchManager Instance
        {
            get
            {
                if (instance == null)
                {
                    instance = FindObjectOfType(typeof(TouchManager)) as TouchManager;
                    if (instance == null)
                    {
                        instance = new GameObject("TouchScript").AddComponent<TouchManager>();
                    }
                }
                return instance;
            }
        }

        public event EventHandler<TouchEventArgs> TouchesBegan;
        public event EventHandler<TouchEventArgs> TouchesMoved;
        public event EventHandler<TouchEventArgs> TouchesEnded;
        public event EventHandler<TouchEventArgs> TouchesCancelled;

        public List<TouchLayer> Layers { get { return layers; } }

        // Editor DPI of TouchScript.
        public float DotsPerCentimeter { get { return 72f / 2.54f; } }

        private readonly List<TouchLayer> layers = new List<TouchLayer>();
        private readonly Dictionary<int, TouchPoint> touches = new Dictionary<int, TouchPoint>();

        public bool ChangeLayerIndex(int at, int to)
        {
            if (at < 0 || at >= layers.Count || to < 0 || to >= layers.Count)
            {
                return false;
            }
            TouchLayer layer = layers[at];
            layers.RemoveAt(at);
            layers.Insert(to, layer);
            return true;
        }

        internal void AddLayer(TouchLayer layer)
        {
            if (!layers.Contains(layer))
            {
                layers.Add(layer);
            }
        }

        internal void RemoveLayer(TouchLayer layer)
        {
            layers.Remove(layer);
        }

        private void Awake()
        {
            Host.onTouch += onTouch;
        }

        private void OnDestroy()
        {
            Host.onTouch -= onTouch;
        }

        private void onTouch(TouchPhase phase, int fingerId, Vector2 position)
        {
            if (this == null)
            {
                Host.onTouch -= onTouch;
                return;
            }

            TouchPoint touch;
            if (phase == TouchPhase.Began)
            {
                if (touches.TryGetValue(fingerId, out touch))
                {
                    endTouch(touch, true);
                }
                touch = new TouchPoint(fingerId, position);
                touches[fingerId] = touch;
                Transform target = null;
                foreach (TouchLayer layer in layers.ToArray())
                {
                    if (layer != null && layer.enabled && (target = layer.Hit(position)) != null)
                    {
                        break;
                    }
                }
                for (Transform t = target; t != null; t = t.parent)
                {
                    foreach (Gesture gesture in t.GetComponents<Gesture>())
                    {
                        if (gesture.enabled)
                        {
                            touch.gestures.Add(gesture);
                        }
                    }
                }
                foreach (Gesture gesture in touch.gestures)
                {
                    gesture.touchBegan(touch);
                }
                raise(TouchesBegan, touch);
            }
            else if (touches.TryGetValue(fingerId, out touch))
            {
                if (touch.Position != position)
                {
                    touch.PreviousPosition = touch.Position;
                    touch.Position = position;
                    foreach (Gesture gesture in touch.gestures.ToArray())
                    {
                        if (gesture != null)
                        {
                            gesture.touchMoved(touch);
                        }
                    }
                    raise(TouchesMoved, touch);
                }
                if (phase == TouchPhase.Ended || phase == TouchPhase.Canceled)
                {
                    endTouch(touch, phase == TouchPhase.Canceled);
                }
            }
        }

        private void endTouch(TouchPoint touch, bool cancelled)
        {
            touches.Remove(touch.Id);
            foreach (Gesture gesture in touch.gestures.ToArray())
            {
                if (gesture != null)
                {
                    gesture.touchEnded(touch, cancelled);
                }
            }
            raise(cancelled ? TouchesCancelled : TouchesEnded, touch);
        }

        private void raise(EventHandler<TouchEventArgs> handler, TouchPoint touch)
        {
            if (handler != null)
            {
                // Each event carries a one-touch list and is raised as soon as the host reports
                // that touch, with the gestures fed the same way; TouchScript gathers a frame's
                // touches and raises one event for all of them in its update.
                handler(this, new TouchEventArgs(new List<TouchPoint> { touch }));
            }
        }
    }
}
