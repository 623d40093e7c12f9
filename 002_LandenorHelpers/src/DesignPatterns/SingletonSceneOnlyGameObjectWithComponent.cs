/*
 * Gives global access to one TClass component that already sits in a loaded scene, found on first
 * use and cached in static fields shared per TClass. Instance searches under a lock and raises
 * OnInstantiate. DestroyInstance raises OnDestroy, destroys the GameObject and clears the cache so
 * the next Instance call searches again.
 */
using System;
using UnityEngine;

/// <summary>
/// Singleton must be unique across all scenes
/// The singleton object is already in the scene
/// DontDestroyOnLoad(instance.gameObject) can be used
/// </summary>
namespace Landenor.Helpers.DesignPatterns
{
	public static class SingletonSceneOnlyGameObjectWithComponent<TClass> where TClass : Component
	{
		private static volatile TClass _instance = null;
		/// <summary>
		/// Set once an instance has been found. While it is true and _instance is null, Instance
		/// returns null without searching, until DestroyInstance clears it.
		/// </summary>
		private static volatile bool _instantiated = false;
		private static object _lock = new object();
		
		private static event EventHandler<EventArgs> _onInstantiate = null;
		public static event EventHandler<EventArgs> OnInstantiate
		{
			add
			{
				lock (_lock)
				{
					_onInstantiate += value;
				}
			}
			remove
			{
				lock (_lock)
				{
					_onInstantiate -= value;
				}
			}
		}

		private static event EventHandler<EventArgs> _onDestroy = null;
		public static event EventHandler<EventArgs> OnDestroy
		{
			add
			{
				lock (_lock)
				{
					_onDestroy += value;
				}
			}
			remove
			{
				lock (_lock)
				{
					_onDestroy -= value;
				}
			}
		}

		public static TClass Instance
		{
			get
			{
				if (_instance == null)
				{
					lock (_lock)
					{
						if (_instance == null)
						{
							if(_instantiated)
							{
								return null;
							}

							var instances = (TClass[])UnityEngine.Object.FindObjectsOfType(typeof(TClass));

							if(instances.Length > 0)
							{
								if(instances.Length > 1)
								{
									Trace.Warning(
										String.Format(
											"Helpers.DesignPatterns.SingletonSceneOnlyGameObjectWithComponent<{0}>.Instance Several instances found in the scene, using the first one.",
											typeof(TClass).Name));
								}
								else
								{
									Trace.Log(
										String.Format(
											"Helpers.DesignPatterns.SingletonSceneOnlyGameObjectWithComponent<{0}>.Instance Instance found in the scene.",
											typeof(TClass).Name));
								}
								
								// _instance is assigned before the event is raised, so a handler
								// on this thread that reads Instance re-enters the reentrant lock
								// and gets this object.
								_instantiated = true;
								_instance = instances[0];

								// Raise the event
								if (_onInstantiate != null)
								{
									_onInstantiate(_instance, EventArgs.Empty);
								}
							}
							else
							{
								// With no match the flag stays false, so every later call searches
								// and logs this error again.
								Trace.Error(
									String.Format(
										"Helpers.DesignPatterns.SingletonSceneOnlyGameObjectWithComponent<{0}>.Instance No singleton instance found in the scene, add one into the scene or use SingletonSceneGameObjectWithComponent.",
										typeof(TClass).Name));
							}
						}
					}
				}

				return _instance;
			}
		}

		public static void DestroyInstance()
		{
			lock (_lock)
			{
				if (_instance == null)
				{
					_instantiated = false;
					return;
				}

				// Raise the event
				if (_onDestroy != null)
				{
					// Raised before destruction so handlers can still reach the component and its
					// GameObject.
					_onDestroy(_instance, EventArgs.Empty);
				}

				// Destroy instance object
				if (Application.isEditor)
				{
					// DestroyImmediate removes the object at once in the editor. Outside the
					// editor, Destroy defers removal until after the current frame's update.
					GameObject.DestroyImmediate(_instance.gameObject);
				}
				else
				{
					GameObject.Destroy(_instance.gameObject);
				}

				_instance = null;
				_instantiated = false;
			}
		}
	}
}
