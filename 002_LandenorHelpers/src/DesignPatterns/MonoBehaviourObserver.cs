/*
 * Turns Unity's message callbacks into C# events, so other code can react to a GameObject's
 * lifecycle, input and rendering without subclassing MonoBehaviour. Unity calls each public method
 * by its message name, and the method raises the matching event with this component as sender. The
 * methods are public, so other code can also call them directly and raise the events outside
 * Unity's own schedule.
 */
#region

using System;
using Landenor.Helpers.DesignPatterns;
using UnityEngine;

#endregion

namespace Landenor.Helpers.DesignPatterns
{
    public class MonoBehaviourObserver : MonoBehaviour
    {
        #region Events

        /// <summary>
        /// Each event carries only EventArgs.Empty, so a handler learns which message fired and
        /// from which component, but gets no collider, camera or pointer data.
        /// </summary>
        public event EventHandler<EventArgs> onAwake;
        public event EventHandler<EventArgs> onFixedUpdate;
        public event EventHandler<EventArgs> onLateUpdate;
        public event EventHandler<EventArgs> onDestroy;
        public event EventHandler<EventArgs> onDisable;
        public event EventHandler<EventArgs> onEnable;
        public event EventHandler<EventArgs> onMouseDown;
        public event EventHandler<EventArgs> onMouseDrag;
        public event EventHandler<EventArgs> onMouseEnter;
        public event EventHandler<EventArgs> onMouseExit;
        public event EventHandler<EventArgs> onMouseOver;
        public event EventHandler<EventArgs> onMouseUp;
        public event EventHandler<EventArgs> onPreCull;
        public event EventHandler<EventArgs> onPreRender;
        public event EventHandler<EventArgs> onPostRender;
        public event EventHandler<EventArgs> onTriggerEnter;
        public event EventHandler<EventArgs> onTriggerExit;
        public event EventHandler<EventArgs> onTriggerStay;
        public event EventHandler<EventArgs> onReset;
        public event EventHandler<EventArgs> onStart;
        public event EventHandler<EventArgs> onUpdate;

        #endregion

        #region Methods

        /// <summary>
        /// Unity calls Awake, then OnEnable, then Start before the first Update. On an active
        /// GameObject, Awake and OnEnable already run inside AddComponent, so handlers attached
        /// after AddComponent returns miss them.
        /// </summary>
        public void Awake()
        {
            // An event with no subscribers is null, so this check avoids a NullReferenceException;
            // every method below uses the same guard.
            if (onAwake != null) {
                onAwake(this, EventArgs.Empty);
            }
        }

        public void FixedUpdate()
        {
            if (onFixedUpdate != null) {
                onFixedUpdate(this, EventArgs.Empty);
            }
        }

        public void LateUpdate()
        {
            if (onLateUpdate != null) {
                onLateUpdate(this, EventArgs.Empty);
            }
        }

        /// <summary>
        /// This fires while the component is being destroyed, which gives subscribers a last chance
        /// to drop their references to it.
        /// </summary>
        public void OnDestroy()
        {
            if (onDestroy != null) {
                onDestroy(this, EventArgs.Empty);
            }
        }

        public void OnDisable()
        {
            if (onDisable != null) {
                onDisable(this, EventArgs.Empty);
            }
        }

        public void OnEnable()
        {
            if (onEnable != null) {
                onEnable(this, EventArgs.Empty);
            }
        }

        /// <summary>
        /// Unity sends the mouse messages only when the pointer interacts with a Collider on this
        /// GameObject.
        /// </summary>
        public void OnMouseDown()
        {
            if (onMouseDown != null) {
                onMouseDown(this, EventArgs.Empty);
            }
        }

        public void OnMouseDrag()
        {
            if (onMouseDrag != null) {
                onMouseDrag(this, EventArgs.Empty);
            }
        }

        public void OnMouseEnter()
        {
            if (onMouseEnter != null) {
                onMouseEnter(this, EventArgs.Empty);
            }
        }

        public void OnMouseExit()
        {
            if (onMouseExit != null) {
                onMouseExit(this, EventArgs.Empty);
            }
        }

        public void OnMouseOver()
        {
            if (onMouseOver != null) {
                onMouseOver(this, EventArgs.Empty);
            }
        }

        public void OnMouseUp()
        {
            if (onMouseUp != null) {
                onMouseUp(this, EventArgs.Empty);
            }
        }

        /// <summary>
        /// Unity sends these three rendering messages to scripts on a Camera, so they stay silent
        /// on other objects.
        /// </summary>
        public void OnPreCull()
        {
            if (onPreCull != null) {
                onPreCull(this, EventArgs.Empty);
            }
        }

        public void OnPreRender()
        {
            if (onPreRender != null) {
                onPreRender(this, EventArgs.Empty);
            }
        }

        public void OnPostRender()
        {
            if (onPostRender != null) {
                onPostRender(this, EventArgs.Empty);
            }
        }

        public void OnTriggerEnter()
        {
            if (onTriggerEnter != null) {
                onTriggerEnter(this, EventArgs.Empty);
            }
        }

        public void OnTriggerExit()
        {
            if (onTriggerExit != null) {
                onTriggerExit(this, EventArgs.Empty);
            }
        }

        public void OnTriggerStay()
        {
            if (onTriggerStay != null) {
                onTriggerStay(this, EventArgs.Empty);
            }
        }

        /// <summary>
        /// Unity calls Reset in the editor when the component is first added or reset from the
        /// Inspector, not during play.
        /// </summary>
        public void Reset()
        {
            if (onReset != null) {
                onReset(this, EventArgs.Empty);
            }
        }

        public void Start()
        {
            if (onStart != null) {
                onStart(this, EventArgs.Empty);
            }
        }

        public void Update()
        {
            if (onUpdate != null) {
                onUpdate(this, EventArgs.Empty);
            }
        }

        #endregion
    }
}
