/*
 * Tests for the Trace logger, the TracesManager on-screen console and the PriorityManager focus
 * rules, run against the simulated host. Each test starts with Play.Fresh() and then drives the
 * code through the host. Host.SetKey and Host.PressGUI give it input, and Host.Frame or
 * Host.Frames advance it. The checks read Host.log, the labels of the last GUI pass and the flags
 * the objects expose. Priority requests take effect on the next frame, so a frame always separates
 * a TryTakeFocus or LeaveFocus from the asserts that read the result.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Landenor.Helpers;
using UnityEngine;
using Xunit;
using IOFile = System.IO.File;
using PS = Landenor.Helpers.PriorityManager.PriorityState;

namespace Tests
{
	// Temporary folders for the 002 helpers' files.
	static class Helpers002
	{
		/// <summary>
		/// Each call creates a new, uniquely named temporary folder, so a test's log file never
		/// meets one left by another run.
		/// </summary>
		public static string Folder()
		{
			return Directory.CreateTempSubdirectory("helpers002").FullName;
		}
	}

	public class HelpersTraceTests
	{
		/// <summary>
		/// Shortens the PriorityState constructor call: the three behaviour rules default to their
		/// zero enum value and blocks to true, so a test names only the rules it changes.
		/// </summary>
		static PS State(string name, int priority, PS.Layer layer, PS.SameLevelAlreadyHere same = 0, PS.HigherLevelAlreadyHere higher = 0, PS.HigherLevelComming coming = 0, bool blocks = true)
		{
			return new PS(name, priority, layer, same, higher, coming, blocks);
		}

		[Fact]
		public void Trace_GoesToUnityLogFilesAndLogCallback()
		{
			Play.Fresh();
			string file = Path.Combine(Helpers002.Folder(), "Sample.log");
			var forwarded = new List<string>();
			Application.LogCallback callback = (text, stack, type) => forwarded.Add(type + " " + text);
			// The handler is attached before the first trace so that it receives all four
			// messages, including the one sent through Debug.Log.
			Trace.unityLogCallback += callback;
			Trace.AddTraceFile(file);
			Trace.Log("one");
			Trace.Warning("Cat", "two");
			Trace.Error("three");
			// A plain Debug.Log line reaches Host.log and the callback, but the added trace file
			// is expected to hold only the three Trace lines.
			Debug.Log("four");
			// The callback list is static, so the handler is removed here to keep later tests'
			// traces out of this list.
			Trace.unityLogCallback -= callback;

			Assert.Equal(new[] { "[Log] one", "[Warning] [Cat] two", "[Error] three", "[Log] four" }, Host.log);
			Assert.Equal(new[] { "Log one", "Warning [Cat] two", "Error three", "Log four" }, forwarded);
			string[] lines = IOFile.ReadAllLines(file);
			// The first 24 characters of each file line come before the level tag and are cut off,
			// so only the tag and the text are compared.
			Assert.Equal(new[] { "[Log] one", "[Warning] [Cat] two", "[Error] three" }, lines.Select(l => l.Substring(24)));
			// Besides the added file, the default Trace.log under persistentDataPath also receives
			// the traces, and its last line is the error.
			Assert.EndsWith("[Error] three", IOFile.ReadAllLines(Path.Combine(Application.persistentDataPath, "Trace.log")).Last());
		}

		[Fact]
		public void TracesManager_KeysOpenAndCloseWindowsThatListTheTabTraces()
		{
			Play.Fresh();
			TracesManager console = new GameObject("Traces").AddComponent<TracesManager>();
			var visible = new List<bool>();
			// Each change of the window's visibility is recorded, so the asserts can tell how many
			// times it opened or closed.
			console.onGUIVisible = v => visible.Add(v);
			// The category is registered so that its trace is shown with a "[Cat]" tag and has a
			// tab of its own.
			Trace.AddTraceCategory("Cat");
			Trace.Log("Cat", "in cat");
			Trace.Warning("a warning");
			Trace.Log("a log");
			// Ctrl+Alt+G opens the window. G is released on the next frame, and the single true in
			// visible shows that holding the combination opened it only once.
			Host.SetKey(KeyCode.LeftControl, true);
			Host.SetKey(KeyCode.LeftAlt, true);
			Host.SetKey(KeyCode.G, true);
			Host.Frame();
			Host.SetKey(KeyCode.G, false);
			Host.Frame();
			Assert.Equal(new[] { true }, visible);
			// Labels starting with "Helpers." belong to the window itself and are filtered out,
			// which leaves the three traces in the order they were logged.
			Assert.Equal(new[] { "[Cat] in cat", "a warning", "a log" }, Play.Labels().Where(l => !l.StartsWith("Helpers.")));

			// The Wrn button takes warnings out of the list. Two frames let the window redraw
			// before its labels are read.
			Host.PressGUI("Wrn");
			Host.Frames(2);
			Assert.DoesNotContain("a warning", Play.Labels());
			Host.PressGUI("Cat");
			Host.Frames(2);
			Assert.Equal(new[] { "[Cat] in cat" }, Play.Labels());
			Host.PressGUI("Default");
			for(int i = 0; i < 50; i++)
				Trace.Log("line " + i);
			Host.Frames(3);
			Assert.Equal("line 49", Play.Labels().Last());

			// T, with Ctrl and Alt still held, closes the window: visible gains false, and the
			// last GUI pass draws no Window.
			Host.SetKey(KeyCode.T, true);
			Host.Frame();
			Assert.Equal(new[] { true, false }, visible);
			Assert.DoesNotContain(Host.lastGUI, g => g.kind == "Window");

			// With T released, G alone opens the window again, since Ctrl and Alt are still down.
			Host.SetKey(KeyCode.T, false);
			Host.SetKey(KeyCode.G, true);
			Host.Frames(3);
			Assert.Single(Host.lastGUI, g => g.kind == "Window");
		}

		[Fact]
		public void TracesManager_KeepsTheNewestTracesWithinMaxSizeAsShown()
		{
			Play.Fresh();
			TracesManager console = new GameObject("Traces").AddComponent<TracesManager>();
			// With the replacement string empty, "line\n28" is shown as "line28". The size limit
			// is therefore measured on the text as shown.
			console.crlfReplacementString = "";
			// Each shown trace from line10 on is six characters long. A limit of 12 holds line28
			// and line29, while a third trace would bring the total to 18, so only the newest two
			// stay.
			console.maxSize = 12;
			Host.SetKey(KeyCode.LeftControl, true);
			Host.SetKey(KeyCode.LeftAlt, true);
			Host.SetKey(KeyCode.G, true);
			Host.Frame();
			Host.SetKey(KeyCode.G, false);
			for(int i = 0; i < 30; i++)
				Trace.Log("line\n" + i);
			Host.Frames(2);
			Assert.Equal(new[] { "line28", "line29" }, Play.Labels());
		}

		[Fact]
		public void Trace_CategoryRegExMatchesOnlyItsOwnTraces()
		{
			Play.Fresh();
			Trace.AddTraceCategory("Priority");
			Trace.AddTraceCategory("PriorityStates");
			Trace.RemoveTraceCategory("Default");
			// A category's pattern needs the closing bracket right after the name and the tag at
			// the very start. "[PriorityStates] x" and "not [Priority] x" therefore fail the
			// Priority pattern.
			Assert.Matches(Trace.regExByCategory["Priority"], "[Priority] x");
			Assert.DoesNotMatch(Trace.regExByCategory["Priority"], "[PriorityStates] x");
			Assert.DoesNotMatch(Trace.regExByCategory["Priority"], "not [Priority] x");
			// Default still has a pattern after RemoveTraceCategory. That pattern matches a
			// two-line trace that starts with another category's tag.
			Assert.Matches(Trace.regExByCategory["Default"], "[PriorityStates] x\nnext line");
		}

		[Fact]
		public void PriorityManager_HigherPriorityPausesLowerUntilItLeaves()
		{
			Play.Fresh();
			var low = new PS("Low", 5, PS.Layer.Control);
			var high = new PS("High", 10, PS.Layer.Control);
			low.TryTakeFocus();
			Host.Frame();
			Assert.True(low.CanBeUse());
			// On the same layer, the priority-10 request pauses the priority-5 holder, and the
			// holder resumes one frame after the higher state leaves.
			high.TryTakeFocus();
			Host.Frame();
			Assert.True(high.active);
			Assert.False(low.active);
			high.LeaveFocus();
			Host.Frame();
			Assert.True(low.CanBeUse());
			// A named lock makes CanBeUse false even for the active state, until Unlock is called
			// with the same name.
			low.Lock("menu");
			Assert.False(low.CanBeUse());
			low.Unlock("menu");
			Assert.True(low.CanBeUse());
			// Using the manager is expected to register both of its trace categories.
			Assert.Contains(PriorityManager.PriorityManagerStatesTraceCategory, Trace.regExByCategory.Keys);
			Assert.Contains(PriorityManager.PriorityManagerTraceCategory, Trace.regExByCategory.Keys);
		}

		[Fact]
		public void PriorityManager_SameLevelRules()
		{
			Play.Fresh();
			var holder = new PS("Holder", 5, PS.Layer.Control);
			PS waiting = State("Waiting", 5, PS.Layer.Control, PS.SameLevelAlreadyHere.Wait);
			var dropped = new PS("Dropped", 5, PS.Layer.Control);
			// Launch with blocks false lets this state start next to the holder of the same
			// priority. Zero, on the separate User3 layer, meets no contention at all.
			PS launched = State("Launched", 5, PS.Layer.Gui | PS.Layer.Control, PS.SameLevelAlreadyHere.Launch, blocks: false);
			var zero = new PS("Zero", 0, PS.Layer.User3);
			holder.TryTakeFocus();
			Host.Frame();
			waiting.TryTakeFocus();
			dropped.TryTakeFocus();
			launched.TryTakeFocus();
			zero.TryTakeFocus();
			Host.Frame();
			Assert.True(holder.active && launched.active && zero.active);
			// A same-level request with the Wait rule is held back, and one with the default rule
			// is dropped.
			Assert.False(waiting.active || dropped.active);
			holder.LeaveFocus();
			launched.LeaveFocus();
			Host.Frame();
			// Once the holder and the launched state leave, the waiting request is granted, while
			// the dropped one never comes back.
			Assert.True(waiting.active);
			Assert.False(dropped.active);
		}

		[Fact]
		public void PriorityManager_HigherLevelRules()
		{
			Play.Fresh();
			PS hidden = State("Hidden", 5, PS.Layer.Control);
			PS killed = State("Killed", 5, PS.Layer.Gui, coming: PS.HigherLevelComming.Kill);
			var top = new PS("Top", 10, PS.Layer.Control | PS.Layer.Gui);
			PS lowWaiting = State("LowWaiting", 3, PS.Layer.Control, higher: PS.HigherLevelAlreadyHere.Wait);
			var lowDropped = new PS("LowDropped", 3, PS.Layer.Gui);
			// NotBlocking has the highest priority, 20, but blocks false, so Top stays active next
			// to it on the Control layer.
			PS notBlocking = State("NotBlocking", 20, PS.Layer.Control, blocks: false);
			hidden.TryTakeFocus();
			killed.TryTakeFocus();
			Host.Frame();
			top.TryTakeFocus();
			notBlocking.TryTakeFocus();
			Host.Frame();
			// These priority-3 requests arrive while Top (10) holds their layers. With the Wait
			// rule a request is kept, and with the default rule it is dropped.
			lowWaiting.TryTakeFocus();
			lowDropped.TryTakeFocus();
			Host.Frame();
			Assert.True(top.active && notBlocking.active);
			Assert.False(hidden.active || killed.active || lowWaiting.active || lowDropped.active);
			top.LeaveFocus();
			// Hidden, with the default coming rule, was only paused by Top and resumes; Killed,
			// with the Kill rule, was ended and can no longer be used.
			Host.Frames(2);
			Assert.True(hidden.active);
			Assert.False(killed.active);
			Assert.False(PriorityManager.Instance.CanUse(killed));
			// LowWaiting starts only when Hidden (5) leaves as well, because Hidden is above it on
			// Control, while the non-blocking state there does not hold it back.
			hidden.LeaveFocus();
			Host.Frame();
			Assert.True(lowWaiting.active);
			Assert.False(lowDropped.active);
		}

		[Fact]
		public void PriorityManager_ResistingStateStaysActiveUnderAHigherOne()
		{
			Play.Fresh();
			// With the Stay rule, the state remains active while the higher-priority Top holds the
			// same layer.
			PS resisting = State("Resisting", 5, PS.Layer.Control, coming: PS.HigherLevelComming.Stay);
			var top = new PS("Top", 10, PS.Layer.Control);
			resisting.TryTakeFocus();
			Host.Frame();
			top.TryTakeFocus();
			Host.Frame();
			Assert.True(top.active && resisting.active);
			top.LeaveFocus();
			Host.Frame();
			Assert.True(resisting.CanBeUse());
		}
	}
}
