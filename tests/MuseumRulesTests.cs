/*
 * Test the back-panel stack, the keypad's digit limit and the animation-events timeline on objects
 * built in code, with no scene loaded. Each test starts from Host.Reset() and advances frames only
 * where the component acts later. The timeline test builds events from names whose last digit is
 * the time, puts them into the private list by reflection while the object is inactive, and
 * records each fired message through Recorder.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using NGUI;
using UnityEngine;
using Xunit;

namespace Tests
{
    // The rules the museum-guide jobs rest on: the back stack, the keypad, the animation events timeline.
    public class MuseumRulesTests
    {
        /// <summary>
        /// Collects the parameter of each Fired message in call order, so the firing sequence can
        /// be compared as a list.
        /// </summary>
        class Recorder : MonoBehaviour
        {
            public List<string> fired = new List<string>();

            void Fired(string name)
            {
                fired.Add(name);
            }
        }

        /// <summary>
        /// Creates a panel on a new GameObject named after it.
        /// </summary>
        static UIPanel Panel(string name)
        {
            return new GameObject(name).AddComponent<UIPanel>();
        }

        [Fact]
        public void BackShowsThePreviousPanelAndKeepsItOnTheStack_AVetoOrASinglePanelLeavesTheStackAsItIs()
        {
            Host.Reset();
            GameObject holder = new GameObject("BackUIPanels");
            BackUIPanels back = holder.AddComponent<BackUIPanels>();
            back.switcher = holder.AddComponent<Switcher>();
            GameObject button = new GameObject("BackButton");
            holder.AddComponent<ButtonBackUIPanels>().button = button;
            UIPanel a = Panel("A"), b = Panel("B"), c = Panel("C");
            back.ResetStack(a);
            back.Push(b);
            back.Push(c);
            // After pushing B and C on top of A, the lower panels are hidden and the back button
            // is shown, because the stack holds more than one panel.
            Assert.False(a.gameObject.activeSelf || b.gameObject.activeSelf);
            Assert.True(button.activeSelf);

            // Back takes effect a frame later. It removes C and shows B again, and B stays on the
            // stack.
            back.Back();
            Host.Frame();
            Assert.Equal(new[] { a, b }, back.uiPanelsStack);
            Assert.True(b.gameObject.activeSelf && !c.gameObject.activeSelf);

            // A handler returning false vetoes the back: the stack stays as it is and the
            // in-progress flag is cleared afterwards.
            back.onBackEvent += () => false;
            back.Back();
            Host.Frames(2);
            Assert.Equal(new[] { a, b }, back.uiPanelsStack);
            Assert.False(back.backInProgress);

            // Pop hides B. With a single panel left the back button is hidden, and Back throws
            // while leaving the stack and the flag unchanged.
            back.Pop();
            Assert.Equal(new[] { a }, back.uiPanelsStack);
            Assert.False(b.gameObject.activeSelf || button.activeSelf);
            Assert.Throws<Exception>(() => back.Back());
            Assert.Equal(new[] { a }, back.uiPanelsStack);
            Assert.False(back.backInProgress);
        }

        [Fact]
        public void KeypadKeepsAtMostMaxLengthDigits_CErasesNothingWhenEmpty()
        {
            Host.Reset();
            UIPanelKeypad keypad = new GameObject("Keypad").AddComponent<UIPanelKeypad>();
            // C on an empty value leaves it empty.
            keypad.OnKeyC();
            Assert.Equal("", keypad.valueStr);
            for (int i = 0; i < 12; i++)
            {
                keypad.OnKey7();
            }
            // Twelve presses give ten digits, so the value is capped at ten characters by default.
            Assert.Equal("7777777777", keypad.valueStr);
            keypad.maxLength = 3;
            // After the limit is lowered to 3, the next key leaves "777": the value is cut to the
            // limit and the 1 is not added.
            keypad.OnKey1();
            Assert.Equal("777", keypad.valueStr);
        }

        [Fact]
        public void AnimationEventsFireWhenReachedEitherWayAndWhenNearest_AnEmptyTimelineFiresNothing()
        {
            Host.Reset();
            GameObject go = new GameObject("Timeline");
            // The object stays inactive while its components are added and the private events list
            // is replaced, so the timeline starts with that list when it is activated.
            go.SetActive(false);
            AnimationEvents timeline = go.AddComponent<AnimationEvents>();
            Recorder recorder = go.AddComponent<Recorder>();
            List<AnimationEvents.AnimEvent> events = new List<AnimationEvents.AnimEvent>();
            foreach (string name in new[] { "reach3", "reach1", "near2" })
            {
                events.Add(new AnimationEvents.AnimEvent
                {
                    time = name[name.Length - 1] - '0',
                    fireType = name.StartsWith("reach") ? AnimationEvents.AnimEvent.FireType.OnReach : AnimationEvents.AnimEvent.FireType.OnNearest,
                    messages = new[] { new AnimationEvents.EventMessage { target = go, method = "Fired", type = AnimationEvents.EventMessage.EvtMsgType.String, paramString = name } }
                });
            }
            FieldInfo field = typeof(AnimationEvents).GetField("events", BindingFlags.Instance | BindingFlags.NonPublic);
            field.SetValue(timeline, events);
            go.SetActive(true);

            // Trace: at 2.2, crossing 1 fires reach1 and near2 fires as the nearest event. Going
            // to 3.5 crosses 3, firing reach3. Going back to 0.5 crosses 3 and then 1, firing
            // reach3 and reach1. Going to 1.8 crosses 1 again and makes 2 the nearest event,
            // firing reach1 and near2.
            foreach (float time in new[] { 2.2f, 3.5f, 0.5f, 1.8f })
            {
                timeline.currentTime = time;
            }
            Assert.Equal(new[] { "reach1", "near2", "reach3", "reach3", "reach1", "reach1", "near2" }, recorder.fired);

            // With an empty list, moving the time fires nothing and the count stays at 7.
            field.SetValue(timeline, new List<AnimationEvents.AnimEvent>());
            timeline.ResetEvents();
            timeline.currentTime = 1f;
            Assert.Equal(7, recorder.fired.Count);
        }
    }
}
