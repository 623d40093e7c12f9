/*
 * Base behaviour for navigation controllers, whose subclasses fill in the empty step methods. Each
 * frame, and only while the NavigationManager's navigation priority can be used, Update runs
 * MoveUpdate, GroundedUpdate (only when the manager reports grounded), LookAtUpdate and
 * GlobalUpdate in that order. GlobalUpdate watches the _canControl priority state and, on each
 * change of its CanBeUse result, enables or disables every non-null gesture in _gestures.
 * OnDisable hands _canControl back to the PriorityManager and drops it.
 */
using System.Collections.Generic;
using Landenor.Helpers;
using UnityEngine;

namespace Landenor.Navigation
{
	public class NavigationController : MonoBehaviour
	{
		protected NavigationManager _navigation;
		protected PriorityManager.PriorityState _canControl;
		/// <summary>
		/// Last CanBeUse result seen by GlobalUpdate; it starts false, so the first frame where
		/// control is allowed calls OnBecomeActive.
		/// </summary>
		private bool _oldControlCanBeUse = false;

		protected Vector3 _moveDirection;
		protected float _rotationX;
		protected float _rotationY;

		protected List<TouchScript.Gestures.Gesture> _gestures;

		public PriorityManager.PriorityState CanControl { get { return _canControl; } }

		public List<TouchScript.Gestures.Gesture> Gestures { get { return _gestures; } }

		protected virtual void OnEnable()
		{
			_navigation = NavigationManager.Instance;
			_oldControlCanBeUse = false;

			//init gestures
			if (_gestures == null)
			{
				_gestures = new List<TouchScript.Gestures.Gesture>();
			}
			// The same list instance is kept across re-enables; only its entries are dropped.
			_gestures.Clear();
		}

		private void Update()
		{
			if (!_navigation.NavigationPriority.CanBeUse())
			{
				return;
			}

			MoveUpdate();
			if (_navigation.IsGrounded)
			{
				GroundedUpdate();
			}
			LookAtUpdate();
			GlobalUpdate();
		}

		virtual protected void GlobalUpdate()
		{
			if (_canControl != null && _oldControlCanBeUse != _canControl.CanBeUse())
			{
				if (_canControl.CanBeUse())
				{
					OnBecomeActive();
				}
				else
				{
					OnBecomeUnActive();
				}
				_oldControlCanBeUse = _canControl.CanBeUse();
			}
		}

		virtual protected void MoveUpdate()
		{
		}

		virtual protected void GroundedUpdate()
		{
		}

		virtual protected void LookAtUpdate()
		{
		}

		virtual protected void OnGUI()
		{
		}

		virtual protected void OnBecomeActive()
		{
			if (_gestures != null)
			{
				foreach (TouchScript.Gestures.Gesture gesture in _gestures)
				{
					if (gesture != null)
						gesture.enabled = true;
				}
			}
		}

		virtual protected void OnBecomeUnActive()
		{
			if (_gestures != null)
			{
				foreach (TouchScript.Gestures.Gesture gesture in _gestures)
				{
					if (gesture != null)
						gesture.enabled = false;
				}
			}
		}

		virtual protected void OnDisable()
		{
			if (_canControl != null)
			{
				if (PriorityManager.Instance != null)
				{
					PriorityManager.Instance.RemovePriorityState(_canControl);
				}
				_canControl = null;
			}
		}
	}
}
