/*
 * Loads each sample scene with Play.Load, drives it with player commands (field sets, frames,
 * keys, axes, mouse, activation) and checks the log, the objects Host holds and the GUI labels
 * drawn. Log checks go through InOrder, which matches prefixes in sequence, and instantiated
 * prefabs are found by their "(Clone)" names. Tests that change the config file copy its bytes
 * first and write them back in finally, so a failing assertion never leaves a modified file for
 * the next test.
 */
using System;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;
using IOFile = System.IO.File;

namespace Tests
{
	// The eight samples of 003, each scene built by the player and driven by its commands.
	public class SamplesTests
	{
		const string configXml = "Assets/StreamingAssets/ConfigManagerSample.xml";

		// Each line appears in the log, in this order.
		static void InOrder(params string[] lines)
		{
			// Each search starts just after the previous match, so a line found earlier cannot
			// satisfy a later entry; matching is by prefix, so a listed line may stop short of the
			// logged one. The message gives the index the search started from.
			int at = 0;
			foreach(string line in lines)
			{
				int found = Host.log.FindIndex(at, l => l.StartsWith(line));
				Assert.True(found >= 0, "missing after line " + at + ": " + line);
				at = found + 1;
			}
		}

		static GameObject[] Clones(string name)
		{
			return Host.objects.Where(o => o.name == name + "(Clone)").ToArray();
		}

		[Fact]
		public void FactoryAddsAVehicleWithItsIconThatFollowsEnabling()
		{
			Host.Reset();
			Play.Load("Factory", "set Main/Main.add1Vehicle true", "frames 1");
			// The only root object with a clone name is the vehicle; its single child is the icon,
			// named after it and placed 0.2 above it.
			GameObject vehicle = Host.objects.Single(o => o.transform.parent == null && o.name.EndsWith("(Clone)"));
			Transform icon = vehicle.transform.Cast<Transform>().Single();
			Assert.Equal("Icon" + vehicle.name, icon.name);
			Assert.True(Vector3.Distance(vehicle.transform.position + new Vector3(0, 0.2f, 0), icon.position) < 1e-5f);
			// Deactivating the vehicle destroys the icon, which the Unity equality operator then
			// reports as null; reactivating gives a child that is not the old icon.
			Play.Execute("active " + vehicle.name + " false", "frames 1");
			Assert.True(icon == null);
			Play.Execute("active " + vehicle.name + " true");
			Assert.NotNull(vehicle.transform.Cast<Transform>().Single(t => t != icon));
		}

		[Fact]
		public void SingletonsSayHelloAndMyManager4FailsThenIsAdded()
		{
			Host.Reset();
			Play.Load("Singletons", "set Main/Main.callMyManager1 true", "set Main/Main.callMyManager2 true", "set Main/Main.callMyManager3 true", "frames 1",
				"set Main/Main.callMyManager4 true", "frames 2");
			InOrder("[Log] MyManager1.SayHello() Hello !", "[Log] MyManager2.SayHello() Hi !", "[Log] MyManager3.SayHello() Bonjour !",
				"[Error] Helpers.DesignPatterns.SingletonSceneOnlyGameObjectWithComponent<MyManager4>.Instance No singleton instance found",
				"[Log] Main.Awake() Trying to call MyManager4 singleton", "[Error] NullReferenceException",
				"[Log] Main.Awake() Adding 1 MyManager4", "[Log] MyManager4.SayHello() Guten tag !");
			// MyManager1 is counted twice and every other name once, so MyManager4 exists only
			// after Main added it.
			Assert.Equal(new[] { 1, 2, 1, 1, 1 }, new[] { "Main", "MyManager1", "MyManager2", "MyManager3", "MyManager4" }.Select(n => Host.objects.Count(o => o.name == n)));
		}

		[Fact]
		public void ObserverSubjectIncrementLogsTheFourObservedChanges()
		{
			Host.Reset();
			// The expected order lists seven changes, while the count below requires eight
			// OnAppliedChange lines in all.
			Play.Load("ObserverSubject", "set Main/Main.increment true", "frames 1", "set Main/Main.increment true", "frames 1");
			InOrder("[Log] Main.MainObservedIntNoInspectorOnAppliedChange() Main.observedIntNoInspector changed from 0 to 1",
				"[Log] Main.MainObservedIntegerOnAppliedChange() Main.observedInteger changed from 0 to 1",
				"[Log] Main.MainObservedCameraOnAppliedChange() Main.observedCamera changed from  to Main Camera (UnityEngine.Camera)",
				"[Log] Main.MainObservedStateOnAppliedChange() Main.observedState changed from None to Idle",
				"[Log] Main.MainObservedIntNoInspectorOnAppliedChange() Main.observedIntNoInspector changed from 1 to 2",
				"[Log] Main.MainObservedCameraOnAppliedChange() Main.observedCamera changed from Main Camera (UnityEngine.Camera) to ",
				"[Log] Main.MainObservedStateOnAppliedChange() Main.observedState changed from Idle to Run");
			ObserverSubjectSample.Main main = Host.Find("Main").GetComponent<ObserverSubjectSample.Main>();
			Assert.Equal(new[] { 12, 22 }, main.observedIntegers.Select(i => i.val));
			Assert.Equal(8, Host.log.Count(l => l.Contains("OnAppliedChange()")));
		}

		[Fact]
		public void DispatcherGivesEachCubeToTheSideArrangerOfItsColour()
		{
			Host.Reset();
			Play.Load("Dispatcher");
			Play.Execute(Enumerable.Repeat(new[] { "set Main/Main.add1Cube true", "frames 1" }, 8).SelectMany(c => c).ToArray());
			GameObject[] cubes = Clones("ColoredCube");
			Assert.Equal(8, cubes.Length);
			foreach(GameObject cube in cubes)
			{
				Color color = cube.renderer.material.color;
				// A red component of 0.5 or more sends the cube to the red arranger, otherwise to
				// the green; one of red and green is zero, blue is 0.5, and each cube sits at
				// distance 1 from its arranger.
				Assert.Equal(color.r >= 0.5f ? "RedSideArranger" : "GreenSideArranger", cube.transform.parent.name);
				Assert.True(Mathf.Max(color.r, color.g) >= 0.5f && Mathf.Min(color.r, color.g) == 0 && color.b == 0.5f);
				Assert.True(Mathf.Abs(cube.transform.localPosition.magnitude - 1) < 1e-4f);
			}
		}

		[Fact]
		public void InputsManagerMovesTheCubeWithBoundKeysAndTheUnityAxis()
		{
			Host.Reset();
			Play.Load("InputsManager", "key RightArrow 5", "frames 1");
			Assert.Contains("[Log] GenericConfigManager.Read() Reading Assets/StreamingAssets/InputsManagerSample.xml ...", Host.log);
			Assert.True(Vector3.Distance(new Vector3(0.9f, 0, 0), Host.Find("Cube").transform.position) < 1e-5f);
			// The second check combines a bound key with the Unity Vertical axis, held at 0.5 for
			// two frames and reset to 0 before the last frame.
			Play.Execute("key A 3", "axis Vertical 0.5", "frames 2", "axis Vertical 0", "frames 1");
			Assert.True(Vector3.Distance(new Vector3(0.54f, 1, 0), Host.Find("Cube").transform.position) < 1e-5f);
		}

		[Fact]
		public void ConfigManagerShowsThePlanetsAndWritesTheLanguageChange()
		{
			byte[] original = IOFile.ReadAllBytes(Path.Combine(Host.repoRoot, "003_FactorySample", configXml));
			try
			{
				Host.Reset();
				Play.Load("ConfigManager", "frames 1");
				GameObject[] planets = Clones("Planet");
				Assert.Equal(new[] { new Vector3(-3, 0, 0), new Vector3(0, 1, 0), new Vector3(3, -1, 0) }, planets.Select(p => p.transform.position));
				Assert.Equal(new Color(0, 0.4f, 1, 1), planets[1].renderer.material.color);
				Assert.Equal(new[] { "Planet Mercury", "Planet Earth", "Planet Mars" }, Play.Labels());
				// Changing the language through the manager's data logs the French welcome and
				// writes the file, which the next assertions read from disk.
				Play.Execute("set ConfigManager/ConfigManager.datas.currentLanguage French", "frames 1");
				InOrder("[Log] Bienvenue dans le système solaire !", "[Log] GenericConfigManager.Write() Writing " + configXml);
				Assert.Equal(new[] { "Planète Mercury", "Planète Earth", "Planète Mars" }, Play.Labels());
				Assert.Contains("<currentLanguage>French</currentLanguage>", IOFile.ReadAllText(configXml));
				// Switching back to English must restore the file byte for byte; the English
				// welcome is the second-last log line, with one more line logged after it.
				Play.Execute("set ConfigManager/ConfigManager.datas.currentLanguage English");
				Assert.Equal("[Log] Welcome to the solar system!", Host.log[Host.log.Count - 2]);
				Assert.Equal(original, IOFile.ReadAllBytes(configXml));
			}
			finally
			{
				IOFile.WriteAllBytes(Path.Combine(Host.repoRoot, "003_FactorySample", configXml), original);
			}
		}

		[Fact]
		public void PriorityStatesTakeLeaveLockAndUnlockFocus()
		{
			Host.Reset();
			Play.Load("PriorityManager", "set Menu/PriorityState.tryTakeFocus true", "frames 2", "set Notification/PriorityState.tryTakeFocus true", "frames 2");
			Func<string, Landenor.Helpers.PriorityManager.PriorityState> state = n => Host.Find(n).GetComponent<PriorityManagerSample.PriorityState>().priorityState;
			Assert.False(state("Menu").active);
			Assert.True(state("Notification").active);
			InOrder("[Log] [PriorityManager] ACTIVE:Menu", "[Log] [PriorityManager] Add Active List :Notification", "[Log] [PriorityManager] UN-ACTIVE:Menu", "[Log] [PriorityManager] ACTIVE:Notification");
			// Leaving focus hands it back to Menu, and locking Menu keeps it active but unusable
			// until the unlock.
			Play.Execute("set Notification/PriorityState.leaveFocus true", "set Menu/PriorityState.lock true", "frames 2");
			Assert.True(state("Menu").active);
			Assert.False(state("Notification").active);
			Assert.False(state("Menu").CanBeUse());
			Play.Execute("set Menu/PriorityState.unlock true", "frames 1");
			Assert.True(state("Menu").CanBeUse());
			// Takes the labels between the "--- All" header and the next "---" line: the states
			// the manager references, with the numbers the window prints.
			Func<string[]> referenced = () => Play.Labels().SkipWhile(l => !l.StartsWith("--- All")).Skip(1).TakeWhile(l => !l.StartsWith("---")).ToArray();
			// The labels come from the trace console, so it is opened and its
			// PriorityManagerStates entry clicked before reading them; destroying Menu later drops
			// it from that list.
			Play.Execute("key LeftControl+LeftAlt+G", "guiclick PriorityManagerStates");
			Assert.Equal(new[] { " Menu - 5 - Layer : [2]", " Notification - 10 - Layer : [2]", " Controls - 5 - Layer : [1]" }, referenced());
			Play.Execute("destroy Menu", "frames 1");
			Assert.Equal(new[] { " Notification - 10 - Layer : [2]", " Controls - 5 - Layer : [1]" }, referenced());
		}

		[Fact]
		public void MonoBehaviourObserverLogsTheCubeMessages()
		{
			Host.Reset();
			// The three mouse events give enter, down and exit on the cube in that order; toggling
			// its activation gives disable then enable.
			Play.Load("MonoBehaviourObserver", "mouse 512 384 0 up", "frames 1", "mouse 512 384 0 down", "frames 1", "mouse 10 10 0 up", "frames 1",
				"active Cube false", "active Cube true");
			InOrder("[Log] Main.Awake() Observing Cube : OnMouseEnter, OnMouseExit, OnMouseDown and OnDisable", "[Log] Main.Awake() Cube.OnMouseEnter() called",
				"[Log] Main.Awake() Cube.onMouseDown() called", "[Log] Main.Awake() Cube.OnMouseExit() called", "[Log] Main.Awake() Cube.OnDisable() called",
				"[Log] Main.Awake() Cube.OnEnable() called");
		}

		[Theory]
		[InlineData("Factory", true)]
		[InlineData("Singletons", false)]
		[InlineData("ObserverSubject", true)]
		[InlineData("Dispatcher", true)]
		[InlineData("InputsManager", true)]
		[InlineData("ConfigManager", true)]
		[InlineData("MonoBehaviourObserver", true)]
		public void EachSampleWritesItsLogAndOpensTheTraceConsole(string scene, bool console)
		{
			Host.Reset();
			string log = Path.Combine(Host.repoRoot, "003_FactorySample", scene + ".log");
			// Deleting the log first makes its content prove this run wrote it; the console flag
			// is false for Singletons, where no Traces window is drawn.
			IOFile.Delete(log);
			Play.Load(scene, "key LeftControl+LeftAlt+G");
			Assert.Contains("[Log] Main.Awake() ", IOFile.ReadAllText(log));
			Assert.Equal(console, Host.lastGUI.Any(g => g.kind == "Window" && g.text == "Traces"));
		}

		[Fact]
		public void ABrokenConfigIsReportedAndNothingIsBuilt()
		{
			string path = Path.Combine(Host.repoRoot, "003_FactorySample", configXml);
			byte[] original = IOFile.ReadAllBytes(path);
			try
			{
				// Truncated XML replaces the sample config; the file is restored before any
				// assertion runs, and exactly one error line and no planet must result.
				IOFile.WriteAllText(path, "<Config><planets>");
				Host.Reset();
				Play.Load("ConfigManager", "frames 1");
			}
			finally
			{
				IOFile.WriteAllBytes(path, original);
			}
			Assert.StartsWith("[Error] Main.Awake() Exception caught while loading config file " + configXml + " !", Host.log.Single(l => l.StartsWith("[Error]")));
			Assert.Empty(Clones("Planet"));
		}

		[Fact]
		public void AMissingOrBrokenInputsFileLogsTheSampleError()
		{
			Host.Reset();
			string broken = Path.Combine(Application.persistentDataPath, "BrokenInputs.xml");
			Directory.CreateDirectory(Application.persistentDataPath);
			IOFile.WriteAllText(broken, "<InputsConfig><inputs>");
			Play.Load("InputsManager");
			foreach(string file in new[] { "Assets/StreamingAssets/Missing.xml", broken })
			{
				// Main is destroyed and rebuilt so its Awake loads the newly named file; each
				// attempt must add an error naming that file.
				Play.Execute("set InputsManager/InputsManager.xmlFilename " + file, "destroy Main", "new Main", "add Main InputsManagerSample.Main");
				Assert.StartsWith("[Error] Main.Awake() Exception caught while loading config file " + file + " !", Host.log.Last(l => l.StartsWith("[Error]")));
			}
			// Two errors in all: the first load with the scene's own file logged none.
			Assert.Equal(2, Host.log.Count(l => l.StartsWith("[Error]")));
		}
	}
}
