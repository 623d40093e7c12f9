/*
 * Tests the pattern helpers: observable values, the MonoBehaviour message observer, the singleton
 * variants, the main-thread dispatcher, the time-stepped manager, dead reckoning, transform and
 * file extensions, the UI manager, and the factory and dispatcher. Most tests begin with
 * Play.Fresh() and advance the world with Host.Frame(s). The threaded and real-time cases sleep
 * and then check ranges rather than exact counts.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;
using System.Xml.Serialization;
using Landenor.Helpers;
using Landenor.Helpers.DesignPatterns;
using Landenor.Helpers.TransformExt;
using UnityEngine;
using Xunit;
using IOFile = System.IO.File;

namespace Tests
{
	public class HelpersSingletonA : MonoBehaviour
	{
	}

	/// <summary>
	/// Counts constructions in a static field so the parallel test can show that only one instance
	/// was made.
	/// </summary>
	public class HelpersPlainSingleton
	{
		public static int created;

		private HelpersPlainSingleton()
		{
			created++;
		}
	}

	public class HelpersPatternTests
	{
		/// <summary>
		/// XmlSerializer handles only public types, so the enum is public for the
		/// ObserverSubject&lt;Mode&gt; round trip.
		/// </summary>
		public enum Mode : byte { Idle, Run }

		class Handler : UIManager.IHandler
		{
			public Action onDrawUI;
			public void OnDrawUI() { onDrawUI(); }
		}

		[Fact]
		public void ObserverSubject_RaisesChangesWithItsSender()
		{
			Play.Fresh();
			MonoBehaviour owner = new GameObject("Owner").AddComponent<HelpersSingletonA>();
			var count = new ObserverSubjectInteger(owner, 1);
			var mode = new ObserverSubject<Mode>(Mode.Idle);
			mode.sender = owner;
			var changes = new List<string>();
			count.OnAppliedChange += (sender, e) => changes.Add(((MonoBehaviour)sender).name + " " + e.oldValue + ">" + e.newValue);
			mode.OnAppliedChange += (sender, e) => changes.Add(((MonoBehaviour)sender).name + " " + e.oldValue + ">" + e.newValue);
			// val++ moves 1 to 2 and raises one change; assigning the same 2 again raises none, as
			// the expected list shows.
			count.val++;
			count.val = 2;
			mode.val = Mode.Run;
			Assert.Equal(new[] { "Owner 1>2", "Owner Idle>Run" }, changes);

			var xml = new XmlSerializer(typeof(ObserverSubject<Mode>));
			var text = new StringWriter();
			xml.Serialize(text, mode);
			Assert.Equal(Mode.Run, ((ObserverSubject<Mode>)xml.Deserialize(new StringReader(text.ToString()))).val);
		}

		[Fact]
		public void MonoBehaviourObserver_RaisesUnityMessagesAsEvents()
		{
			Play.Fresh();
			var go = new GameObject("Observed");
			// The object starts inactive so that Awake and OnEnable wait until every handler below
			// is attached.
			go.SetActive(false);
			MonoBehaviourObserver observer = go.AddComponent<MonoBehaviourObserver>();
			var calls = new List<string>();
			// The handler appends ? when the sender is not the observer itself, so a wrong sender
			// shows up in the list.
			EventHandler<EventArgs> Count(string name) { return (sender, e) => calls.Add(name + (sender == (object)observer ? "" : "?")); }
			observer.onAwake += Count("Awake");
			observer.onEnable += Count("OnEnable");
			observer.onStart += Count("Start");
			observer.onUpdate += Count("Update");
			observer.onLateUpdate += Count("LateUpdate");
			observer.onDisable += Count("OnDisable");
			observer.onDestroy += Count("OnDestroy");
			go.SetActive(true);
			Host.Frames(2);
			// The destroy takes effect at the end of the next frame, so that frame still runs a
			// third Update and LateUpdate before OnDisable and OnDestroy.
			UnityEngine.Object.Destroy(go);
			Host.Frame();
			Assert.Equal(new[] { "Awake", "OnEnable", "Start", "Update", "LateUpdate", "Update", "LateUpdate", "Update", "LateUpdate", "OnDisable", "OnDestroy" }, calls);
		}

		[Fact]
		public void Singletons_CreateFindAssignAndDestroyTheirInstance()
		{
			Play.Fresh();
			HelpersSingletonA inScene = new GameObject("InScene").AddComponent<HelpersSingletonA>();
			var events = new List<string>();
			SingletonGameObjectWithComponent<HelpersSingletonA>.OnInstantiate += (s, e) => events.Add("created " + ((Component)s).name);
			SingletonGameObjectWithComponent<HelpersSingletonA>.OnDestroy += (s, e) => events.Add("destroyed");
			// The plain variant makes its own object named after the type even though inScene
			// exists, while the scene variants below return inScene.
			HelpersSingletonA created = SingletonGameObjectWithComponent<HelpersSingletonA>.Instance;
			Assert.Same(created, SingletonGameObjectWithComponent<HelpersSingletonA>.Instance);
			Assert.Same(inScene, SingletonSceneGameObjectWithComponent<HelpersSingletonA>.Instance);
			Assert.Same(inScene, SingletonSceneOnlyGameObjectWithComponent<HelpersSingletonA>.Instance);
			// When no such component exists, the scene-only variant returns null and logs an
			// error, while the scene variant creates one.
			Assert.Null(SingletonSceneOnlyGameObjectWithComponent<MonoBehaviourObserver>.Instance);
			Assert.Contains(Host.log, l => l.StartsWith("[Error] Helpers.DesignPatterns.SingletonSceneOnlyGameObjectWithComponent<MonoBehaviourObserver>.Instance No singleton"));
			MonoBehaviourObserver made = SingletonSceneGameObjectWithComponent<MonoBehaviourObserver>.Instance;
			SingletonGameObjectWithComponent<HelpersSingletonA>.DestroyInstance();
			// This relies on UnityEngine.Object's == treating a destroyed object as null; the
			// reference itself still holds the object.
			Assert.True(created == null);
			Assert.NotSame(created, SingletonGameObjectWithComponent<HelpersSingletonA>.Instance);
			Assert.Equal(new[] { "created HelpersSingletonA", "destroyed", "created HelpersSingletonA" }, events);

			SingletonAssignGameObjectWithComponent<HelpersSingletonA>.Instance = inScene;
			// The assign variant keeps its first instance, so the second assignment leaves inScene
			// in place.
			SingletonAssignGameObjectWithComponent<HelpersSingletonA>.Instance = made.gameObject.AddComponent<HelpersSingletonA>();
			Assert.Same(inScene, SingletonAssignGameObjectWithComponent<HelpersSingletonA>.Instance);

			HelpersPlainSingleton[] instances = new HelpersPlainSingleton[8];
			// Eight threads ask at the same time, and the constructor count must stay at 1.
			Parallel.For(0, 8, i => instances[i] = Singleton<HelpersPlainSingleton>.Instance);
			Assert.Equal(1, HelpersPlainSingleton.created);
			Assert.All(instances, i => Assert.Same(instances[0], i));
		}

		[Fact]
		public void SingletonScene_FindsTheNextSceneInstanceOnceItsSceneIsUnloaded()
		{
			Play.Fresh();
			HelpersSingletonA first = new GameObject("First").AddComponent<HelpersSingletonA>();
			Assert.Same(first, SingletonSceneGameObjectWithComponent<HelpersSingletonA>.Instance);
			UnityEngine.Object.Destroy(first.gameObject);
			// After one frame the destroyed instance is gone, and the next access finds the newer
			// object instead of the old one.
			Host.Frame();
			HelpersSingletonA next = new GameObject("Next").AddComponent<HelpersSingletonA>();
			Assert.Same(next, SingletonSceneGameObjectWithComponent<HelpersSingletonA>.Instance);
		}

		[Fact]
		public void UnityMainThreadDispatcher_RunsWorkFromOtherThreadsInTheFrame()
		{
			Play.Fresh();
			UnityMainThreadDispatcherOnUpdate.Instance.ToString();
			var ranOn = new List<int>();
			var worker = new Thread(() =>
			{
				for(int i = 0; i < 3; i++)
					UnityMainThreadDispatcher.Instance.Dispatch(() => ranOn.Add(Environment.CurrentManagedThreadId));
			});
			worker.Start();
			worker.Join();
			// Work dispatched from another thread waits until the next frame, and then all three
			// items run on the test thread.
			Assert.Empty(ranOn);
			Host.Frame();
			Assert.Equal(Enumerable.Repeat(Environment.CurrentManagedThreadId, 3), ranOn);
		}

		[Fact]
		public void TimeDependentManager_StepsPerFrameInRealTimeAndOnItsThread()
		{
			Play.Fresh();
			var go = new GameObject("Simulation");
			go.SetActive(false);
			TimeDependentManager manager = go.AddComponent<TimeDependentManager>();
			int steps = 0;
			manager.onTimeDependentUpdate = () => Interlocked.Increment(ref steps);
			manager.realTime = false;
			// Without real time, each frame runs nbStepsByFrame steps: 2 frames x 3 = 6. While
			// paused, a frame adds none.
			manager.nbStepsByFrame = 3;
			go.SetActive(true);
			Host.Frames(2);
			Assert.Equal(6, steps);
			manager.paused.val = true;
			Host.Frame();
			Assert.Equal(6, steps);

			manager.paused.val = false;
			go.SetActive(false);
			manager.realTime = true;
			manager.timeStep = 0.01f;
			go.SetActive(true);
			// In real time one frame makes up for the time slept: about 100 ms / 0.01 s = 10
			// steps, checked as 5 to 30 to allow for timer slack.
			Thread.Sleep(100);
			steps = 0;
			Host.Frame();
			Assert.InRange(steps, 5, 30);

			go.SetActive(false);
			// When threaded, steps run with no frames at all, which is why the handler uses
			// Interlocked.Increment. 200 ms at 0.01 s is about 20 steps.
			manager.threaded = true;
			steps = 0;
			go.SetActive(true);
			Thread.Sleep(200);
			Assert.InRange(steps, 5, 30);
			manager.paused.val = true;
			// The 50 ms wait lets a step already under way finish before the count is taken, and
			// the count must then stay still for 100 ms.
			Thread.Sleep(50);
			int pausedSteps = steps;
			Thread.Sleep(100);
			Assert.Equal(pausedSteps, steps);
			manager.paused.val = false;
			go.SetActive(false);
			go.SetActive(true);
			// Reads the private delegate behind paused's change event. After a disable and enable
			// exactly one handler must remain, so re-enabling does not add a second subscription.
			var handlers = (Delegate)typeof(ObserverSubject<bool>).GetField("OnAppliedChange", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(manager.paused);
			Assert.Single(handlers.GetInvocationList());
			go.SetActive(false);
			manager.threaded = manager.realTime = false;
			// At 20 frames a second each frame is 50 ms, so four frames must not finish in under
			// 140 ms.
			manager.maxFrameRate = 20;
			go.SetActive(true);
			DateTime start = DateTime.Now;
			Host.Frames(4);
			Assert.True(DateTime.Now - start >= TimeSpan.FromMilliseconds(140));
		}

		[Fact]
		public void TimeDependentManager_ThreadStepsForALateSubscriberAndStaysPausedOverADisable()
		{
			Play.Fresh();
			var go = new GameObject("Simulation");
			go.SetActive(false);
			TimeDependentManager manager = go.AddComponent<TimeDependentManager>();
			manager.threaded = true;
			manager.timeStep = 0.01f;
			go.SetActive(true);
			var stepped = new ManualResetEventSlim();
			// The handler is set only after the thread has started, so a step must reach the
			// delegate assigned later; the wait fails after 5 s.
			manager.onTimeDependentUpdate = () => stepped.Set();
			Assert.True(stepped.Wait(5000));

			manager.paused.val = true;
			go.SetActive(false);
			stepped.Reset();
			go.SetActive(true);
			// A pause set before the disable survives the re-enable: no step comes for 300 ms,
			// then one comes within 5 s of unpausing.
			Assert.False(stepped.Wait(300));
			manager.paused.val = false;
			Assert.True(stepped.Wait(5000));
			go.SetActive(false);
		}

		[Fact]
		public void DeadReckoning_ExtrapolatesFromTheTwoLastSamples()
		{
			var position = new DeadReckoningFloat();
			Assert.True(position.Store(0, 0, 0));
			Assert.False(position.Store(1, 0.5f, 0.5f));
			Assert.Equal(2.0f, position.Extrapolate(1.0f), 4);
			Assert.Equal(1.0f, position.predictionServerTime, 4);
			Assert.True(position.Store(5, 2.0f, 2.0f));
			Assert.Equal(5.0f, position.Extrapolate(3.0f), 4);
		}

		[Fact]
		public void TransformExt_PathsHierarchyAndMatrices_File_RegExAndOldFiles()
		{
			Play.Fresh();
			GameObject c = TransformExt.GetGameObjectAtPath("a/b/c");
			Assert.Equal("a/b/c", c.transform.ToStringHierarchy());
			Assert.Same(c.transform, GameObject.Find("a").transform.FindRecursive("c"));
			c.transform.localPosition = new Vector3(1, 2, 3);
			c.transform.localRotation = Quaternion.Euler(10, 20, 30);
			c.transform.localScale = new Vector3(2, 2, 2);
			Transform copy = new GameObject("copy").transform;
			// The transform is rebuilt from its local matrix, and position, rotation and scale are
			// compared with small tolerances because the float round trip is not exact.
			copy.FromMatrix4x4(c.transform.ToLocalMatrix4x4());
			Assert.True((copy.localPosition - c.transform.localPosition).magnitude < 1e-4f);
			Assert.True(Quaternion.Angle(copy.localRotation, c.transform.localRotation) < 0.01f);
			Assert.True((copy.localScale - c.transform.localScale).magnitude < 1e-4f);

			string folder = Helpers002.Folder();
			foreach(string name in new[] { "trace_1.log", "trace_2.log", "trace.txt" })
				IOFile.WriteAllText(Path.Combine(folder, name), "");
			IOFile.SetLastWriteTime(Path.Combine(folder, "trace_1.log"), DateTime.Now.AddDays(-2));
			// Results are sorted ordinally because directory order is not guaranteed. trace.txt
			// fails ^trace_\d\.log$ and is left out.
			Assert.Equal(new[] { "trace_1.log", "trace_2.log" }, Landenor.Helpers.File.GetFilesRegEx(folder, @"^trace_\d\.log$").Select(Path.GetFileName).OrderBy(n => n, StringComparer.Ordinal));
			// Only trace_1.log, dated two days back, is older than the one-day cutoff, so it alone
			// is deleted even though all three names match ^trace.
			Landenor.Helpers.File.DeleteOldFiles(folder, @"^trace", DateTime.Now.AddDays(-1));
			Assert.Equal(new[] { "trace.txt", "trace_2.log" }, Directory.GetFiles(folder).Select(Path.GetFileName).OrderBy(n => n, StringComparer.Ordinal));
		}

		[Fact]
		public void UIManager_AnchorsGroupsHitTestsDrawOrderAndCameras()
		{
			Play.Fresh();
			UIManager.StaticReset();
			Host.SetScreen(800, 600);
			// On 800x600 a centred 100x50 box sits at ((800-100)/2, (600-50)/2) = (350, 275). LEFT
			// in a 200x100 parent gives x 0 and y (100-50)/2 = 25.
			Assert.Equal(new Rect(350, 275, 100, 50), UIManager.GetScreenPosition(UIManager.ScreenPosition.CENTER, new Vector2(100, 50)));
			Assert.Equal(new Rect(0, 25, 20, 50), UIManager.GetPositionInParent(UIManager.ScreenPosition.LEFT, new Vector2(200, 100), new Vector2(20, 50)));

			UIManager ui = UIManager.main;
			Assert.Same(ui, GameObject.Find("UIManager").GetComponent<UIManager>());
			var drawn = new List<string>();
			ui.AddUIGroup("popup", new Handler { onDrawUI = () => drawn.Add("popup") }, 2);
			ui.AddUIGroup("panel", new Handler { onDrawUI = () => drawn.Add("panel") }, 1);
			ui.AddRect("panel", new Rect(0, 0, 100, 100));
			ui.AddRect("popup", new Rect(50, 50, 100, 100));
			// (60, 60) lies in both rects, and popup, with the higher 2, wins. Once its rects are
			// reset, the same point falls to panel.
			Assert.Equal("popup", ui.GetUIContaining(new Vector2(60, 60)));
			Assert.Equal("panel", ui.GetUIContaining(new Vector2(10, 10)));
			Assert.Null(ui.GetUIContaining(new Vector2(500, 500)));
			ui.ResetUIGroup("popup");
			Assert.Equal("panel", ui.GetUIContaining(new Vector2(60, 60)));
			Host.Frame();
			// Groups draw in ascending order, panel (1) before popup (2). popup is still drawn, so
			// ResetUIGroup cleared its rects but kept its handler.
			Assert.Equal(new[] { "panel", "popup" }, drawn);

			Camera camera = new GameObject("Camera").AddComponent<Camera>();
			var fovs = new List<float>();
			ui.AddUICamera(camera, uiCamera => fovs.Add(uiCamera.camera.fieldOfView));
			Host.Frame();
			camera.fieldOfView = 30;
			Host.Frame();
			Assert.Equal(new[] { 60f, 30f }, fovs);
		}

		[Fact]
		public void FactoryAndDispatcher_AsTheSamplesCallThem()
		{
			Play.Fresh();
			GameObject iconCar = new GameObject("IconCar"), iconBoat = new GameObject("IconBoat");
			var icons = new Factory<GameObject, Component, Type>(vehicle => vehicle.GetType());
			icons.SetCreateInstanceHandler(typeof(Camera), vehicle => (GameObject)UnityEngine.Object.Instantiate(iconCar));
			icons.SetCreateInstanceHandler(typeof(MonoBehaviourObserver), vehicle => (GameObject)UnityEngine.Object.Instantiate(iconBoat));
			var vehicles = new GameObject("Vehicles");
			Assert.Equal("IconCar(Clone)", icons.CreateInstance(vehicles.AddComponent<Camera>()).name);
			Assert.Equal("IconBoat(Clone)", icons.CreateInstance(vehicles.AddComponent<MonoBehaviourObserver>()).name);

			var sides = new Dispatcher<GameObject, bool>(go => go.transform.position.x < 0);
			var dispatched = new List<string>();
			sides.AddDispatchHandler(true, go => dispatched.Add("left " + go.name));
			sides.AddDispatchHandler(true, go => dispatched.Add("left again " + go.name));
			sides.AddDispatchHandler(false, go => dispatched.Add("right " + go.name));
			iconCar.transform.position = new Vector3(-1, 0, 0);
			IDispatcher<GameObject> dispatcher = sides;
			dispatcher.Dispatch(iconCar);
			sides.Dispatch(iconBoat);
			// Both handlers for true run in the order they were added. iconBoat sits at x 0, which
			// is not below 0, so it goes to false.
			Assert.Equal(new[] { "left IconCar", "left again IconCar", "right IconBoat" }, dispatched);
		}
	}
}
