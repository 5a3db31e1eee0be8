/*
 * Tests for the menu system that build the example scene through Program, drive it with simulated
 * button presses and fixed frame steps, and check the text Program.Shown gives for each context
 * along with the lines written to the console. Menu() builds the two contexts and advances two
 * frames before any input is sent. Press queues one button and runs exactly one frame, so each
 * call is handled in that one step. Sounds picks the sound cues out of the captured console
 * output, in the order they were printed.
 */
using System;
using System.Linq;
using UnityEngine;
using Xunit;
using Example;
using Norvonor.LPEngine;
using Norvonor.LPEngine.MVC;

namespace Tests
{
    public class MenuTests : SceneTest
    {
        /// <summary>
        /// Text of the home view as Program.Shown prints it; the asterisk marks the selected entry
        /// and moves when Down is pressed.
        /// </summary>
        private const string Home = "Main menu: home [Options*, Second menu, Shop, Offline shop]";

        /// <summary>
        /// A view whose open never finishes.
        /// </summary>
        private class PendingView : BasicView
        {
            /// <summary>
            /// Ignores onOpen, so the view never reports being open; this is what lets a test start
            /// an open that stays in progress.
            /// </summary>
            public override void Open(Action onOpen)
            {
            }
        }

        /// <summary>
        /// The menu scene, stepped until its main context takes input.
        /// </summary>
        private static (BaseViewContext main, BaseViewContext second) Menu()
        {
            var contexts = Program.MenuContexts();
            Step(2, 1 / 30f);
            return contexts;
        }

        private static void Press(string button)
        {
            // The press is queued first and then one frame is stepped, so it is handled in that
            // frame.
            Input.PressButton(button);
            Scene.Step(1 / 30f);
        }

        private string[] Sounds
        {
            // Keeps only lines that begin with "Sound: ", in the order they were printed.
            get { return Output.Where(line => line.StartsWith("Sound: ")).ToArray(); }
        }

        [Fact]
        public void ContextEntersOnStartAndExitsClosingItsView()
        {
            var (main, second) = Program.MenuContexts();
            // One frame only, rather than Menu(), so the output still holds just the entry line
            // when the exit is checked.
            Scene.Step(1 / 30f);
            Assert.Equal(Home, Program.Shown(main));
            Assert.Equal("Second menu: nothing shown", Program.Shown(second));
            Assert.Contains("Main menu entered", Output);

            main.ExitContext(() => Console.WriteLine("view closed"));
            Assert.Equal("Main menu: nothing shown", Program.Shown(main));
            // Skip(1) drops "Main menu entered"; the exit callback prints after the view has
            // closed and before the exit line.
            Assert.Equal(new[] { "view closed", "Main menu exited" }, Output.Skip(1));
        }

        [Fact]
        public void ExitHoldsInteractForThreeFrames()
        {
            var (main, _) = Menu();
            main.ExitContext(null);
            main.EnterContext(null);
            // After the exit and re-entry, the first three Submit presses are each taken in their
            // own frame and leave home shown; only the fourth opens options.
            Press("Submit");
            Press("Submit");
            Press("Submit");
            Assert.Equal(Home, Program.Shown(main));
            Press("Submit");
            Assert.Equal("Main menu: options [Volume*]", Program.Shown(main));
        }

        [Fact]
        public void CloseAllForceClosesEachOpenContextOnce()
        {
            var (main, second) = Menu();
            second.EnterContext(null);
            // Set after entering, so the line counts this context's forced exit.
            second.OnContextClosed = () => Console.WriteLine("Second menu exited");

            BaseViewContext.CloseAllContexts();
            // A second call must find nothing still open, so each exit line is printed once.
            BaseViewContext.CloseAllContexts();
            Assert.Equal("Main menu: nothing shown", Program.Shown(main));
            Assert.Equal("Second menu: nothing shown", Program.Shown(second));
            Assert.Equal(1, Count("Main menu exited"));
            Assert.Equal(1, Count("Second menu exited"));
        }

        [Fact]
        public void ViewsOpenByKeyAndActionsOpenViewsAndEnterContexts()
        {
            var (main, second) = Menu();
            Program.Find(main.transform, "Options").GetComponent<OpenViewAction>().DoAction();
            Assert.Equal("Main menu: options [Volume*]", Program.Shown(main));
            Assert.Contains("Options opened", Output);

            bool opened = false;
            // The callback has already run when OpenView returns, since the assert follows
            // straight after.
            main.OpenView("home", () => opened = true);
            Assert.True(opened);
            Assert.Equal(Home, Program.Shown(main));

            Program.Find(main.transform, "Second menu").GetComponent<EnterContextAction>().DoAction();
            Assert.Equal("Second menu: second [Item*]", Program.Shown(second));
        }

        [Fact]
        public void UnknownKeysRepeatedKeysAndOpensDuringAnOpenAreDropped()
        {
            var contextObject = new GameObject("Context");
            GameObject root = Program.Child(contextObject.transform, "Root");
            BasicView first = Program.View(root.transform, "menu", "First");
            // Both views use the key "menu"; opening that key shows First, so Repeated is never
            // shown.
            BasicView repeated = Program.View(root.transform, "menu", "Repeated");
            // Scene.Set assigns the listed private fields by name on the component it returns.
            var pending = Scene.Set(Program.Child(root.transform, "Pending").AddComponent<PendingView>(), ("_key", "pending"), ("_root", new GameObject("Pending root")));
            var context = Scene.Set(contextObject.AddComponent<BaseViewContext>(),
                ("_contextRoot", root), ("_views", new BaseView[] { first, repeated, pending }), ("_startView", first));

            context.EnterContext(null);
            context.OpenView("nowhere", null);
            context.OpenView("menu", null);
            Assert.Equal("Context: menu [First*]", Program.Shown(context));
            Assert.Contains("Warning: No view: nowhere - registered on the context: Context (UnityEngine.GameObject)", Output);

            // The pending open never completes, so the next OpenView is refused with a warning and
            // the context shows nothing.
            context.OpenView("pending", null);
            context.OpenView("menu", null);
            Assert.Equal("Context: nothing shown", Program.Shown(context));
            Assert.Contains("Warning: Trying to open view: menu - while other view is still opening.", Output);
        }

        [Fact]
        public void SelectionMovesInteractsAndGoesBackWithSounds()
        {
            var (main, _) = Menu();
            Press("Down");
            Assert.Equal("Main menu: home [Options, Second menu*, Shop, Offline shop]", Program.Shown(main));
            Press("Up");
            Press("Submit");
            Assert.Equal("Main menu: options [Volume*]", Program.Shown(main));
            // An idle frame separates opening options from the Cancel press.
            Scene.Step(1 / 30f);
            Press("Cancel");
            Assert.Equal(Home, Program.Shown(main));
            // One move sound each for Down and Up, a select for Submit and a cancel for Cancel.
            Assert.Equal(new[] { "Sound: move", "Sound: move", "Sound: select", "Sound: cancel" }, Sounds);
        }

        [Fact]
        public void ViewWithoutStartProviderTakesSelectionUpdates()
        {
            // The start provider is cleared, and after UpdateSelectable the start selectable is
            // still null.
            BasicView view = Scene.Set(Program.View(new GameObject("Context").transform, "plain", "Item"), ("_startSelectableProvider", null));
            view.UpdateSelectable(Program.Find(view.transform, "Item").GetComponent<BaseViewSelectable>());
            Assert.Null(view.StartSelectable);
        }

        [Fact]
        public void PauseLockAndInteractionDelayHoldInputAndUnhandledBackIsSilent()
        {
            var (main, second) = Menu();
            // Cancel on home has nowhere to go back to and plays no sound.
            Press("Cancel");
            Assert.Empty(Sounds);

            // While the context's pause lock is held, Down leaves the selection where it is.
            GameManager.PAUSE.Pause(BaseViewContext.PAUSE_LOCK);
            Press("Down");
            Assert.Equal(Home, Program.Shown(main));
            GameManager.PAUSE.Resume(BaseViewContext.PAUSE_LOCK);
            Press("Down");
            Press("Submit");
            Assert.Equal("Second menu: second [Item*]", Program.Shown(second));

            // The first Down after entering the second menu leaves main's selection on Second
            // menu; the next one moves it to Shop.
            Press("Down");
            Assert.Equal("Main menu: home [Options, Second menu*, Shop, Offline shop]", Program.Shown(main));
            Press("Down");
            Assert.Equal("Main menu: home [Options, Second menu, Shop*, Offline shop]", Program.Shown(main));
        }

        [Fact]
        public void BundleViewLoadsUnderItsParentStretchedAndIsDestroyedOnClose()
        {
            var (main, _) = Menu();
            Transform parent = Program.Find(main.transform, "Loaded");
            main.OpenView("shop", null);
            // The bundle view is instantiated as the only child of "Loaded".
            var loaded = (RectTransform)parent.Cast<Transform>().Single();
            // Anchors from (0,0) to (1,1) with zero size delta stretch it to fill its parent.
            Assert.Equal("(0.00, 0.00) (1.00, 1.00) (0.00, 0.00)", $"{loaded.anchorMin} {loaded.anchorMax} {loaded.sizeDelta}");
            Assert.Equal("Main menu: ShopView(Clone) [Buy*, Sell]", Program.Shown(main));
            Press("Down");
            Assert.Equal("Main menu: ShopView(Clone) [Buy, Sell*]", Program.Shown(main));

            Scene.Step(1 / 30f);
            Press("Cancel");
            // Unity's overloaded == reports the destroyed instance as null.
            Assert.True(loaded == null);
            Assert.Equal(0, parent.childCount);
            // Reopening loads a fresh instance with the selection back on Buy.
            main.OpenView("shop", null);
            Assert.Equal("Main menu: ShopView(Clone) [Buy*, Sell]", Program.Shown(main));
        }

        [Fact]
        public void MissingBundleReportsTheOpenAndOpensTheFallback()
        {
            var (main, _) = Menu();
            bool opened = false;
            // With the bundle missing, an error is logged, the fallback view opens and the
            // callback still runs.
            main.OpenView("offline shop", () => opened = true);
            Assert.True(opened);
            Assert.Equal("Main menu: offline [Retry*]", Program.Shown(main));
            Assert.Contains("Error: Unable to open archive file: Assets/StreamingAssets/missing", Output);
        }
    }
}
