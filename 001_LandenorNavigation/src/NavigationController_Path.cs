/*
 * Moves the character along a named path by tweening a helper object with iTween and copying that
 * helper's transform onto the navigation in each MoveUpdate. The tween starts on the first
 * activation and is then paused and resumed as the controller loses and regains activity. The
 * path's gravity setting replaces the navigation's while the path runs, and the saved value is put
 * back on disable.
 */
using System;
using UnityEngine;

namespace Landenor.Navigation
{
	public class NavigationController_Path : NavigationController
	{
		private GameObject _pointOnPath;
		private bool _saveGravity;
		private bool _isPathStarted;

		protected override void OnEnable()
		{
			base.OnEnable();
			_saveGravity = _navigation.ApplyGravity;
			
			_pointOnPath = new GameObject("BezierPath_Controller");
			// Places the helper at the bottom of the character controller. With a height of 2 and
			// a center y of 0, it sits 1 unit below the transform.
			_pointOnPath.transform.position = _navigation.transform.position - (Vector3.up * (_navigation.CharacController.height / 2 - _navigation.CharacController.center.y));
			_pointOnPath.transform.rotation = _navigation.transform.rotation;
			
			_canControl = new Landenor.Helpers.PriorityManager.PriorityState("NavigationController_Path", 7, Landenor.Helpers.PriorityManager.PriorityState.Layer.Control
															, Landenor.Helpers.PriorityManager.PriorityState.SameLevelAlreadyHere.Wait
															, Landenor.Helpers.PriorityManager.PriorityState.HigherLevelAlreadyHere.Wait
															, Landenor.Helpers.PriorityManager.PriorityState.HigherLevelComming.Hide);
			_canControl.TryTakeFocus();
			
			_isPathStarted = false;
		}
		
		protected override void OnBecomeActive()
		{
			base.OnBecomeActive();
			
			// Only the first activation builds the tween; later ones resume the paused one, so the
			// path is not restarted.
			if (!_isPathStarted)
			{
				_isPathStarted = true;
				NavigationPath path = _navigation.Path;
				_saveGravity = _navigation.ApplyGravity;
				_navigation.ApplyGravity = path.gravity;
				// looktime is 1 when moving onto the path's start and 0 otherwise. EndPath is
				// named as the completion callback, with this game object as its target.
				Landenor.Helpers.iTween.MoveTo(_pointOnPath, Landenor.Helpers.iTween.Hash("speed", path.speed
																			, "path", NavigationPath.GetPath(path.pathName)
																			, "movetopath", path.movetopath
																			, "orienttopath", true
																			, "looktime", path.movetopath ? 1 : 0
																			, "easetype", path.easeType
																			, "oncomplete", "EndPath"
																			, "oncompletetarget", gameObject));
			}
			else
				Landenor.Helpers.iTween.Resume(_pointOnPath);
			
		}
		
		protected override void OnBecomeUnActive ()
		{
			base.OnBecomeUnActive ();
			
			if (_isPathStarted)
				Landenor.Helpers.iTween.Pause(_pointOnPath);
		}
		
		protected override void MoveUpdate()
		{
			base.MoveUpdate();
			
			if (_isPathStarted
				&& _canControl.CanBeUse())
			{
				// posToSet is the helper's own Transform, so this writes the character's current
				// height into the helper itself before copying it. With gravity, only horizontal
				// motion comes from the path.
				if (_navigation.ApplyGravity)
				{
					Transform posToSet = _pointOnPath.transform;
					posToSet.position = new Vector3(_pointOnPath.transform.position.x,
													_navigation.transform.position.y,
													_pointOnPath.transform.position.z);
					_navigation.SetFromTransform(posToSet, false);
				}
				else
					_navigation.SetFromTransform(_pointOnPath.transform, true);
			}
		}
		
		protected override void OnDisable()
		{
			if (_pointOnPath != null)
			{
				UnityEngine.Object.Destroy(_pointOnPath);
				_pointOnPath = null;
			}
			// Restores the gravity setting saved before the path's own value replaced it.
			if (_navigation != null)
				_navigation.ApplyGravity = _saveGravity;
			
			base.OnDisable();
		}
		
		/// <summary>
		/// Called when the tween completes. Clearing the flag stops MoveUpdate from following the
		/// helper, and then the navigation's path is destroyed.
		/// </summary>
		void EndPath()
		{
			_isPathStarted = false;
			_navigation.DestroyPath();
		}
	}
}
