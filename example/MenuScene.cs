/*
 * Runs the menu scene on console input. Menu reads one line a frame, turns it into a button press,
 * a change to the pause lock or a context call, steps the scene 1/30 s and prints what each
 * context shows. MenuContexts builds two contexts under an inactive root: a main one with a home
 * view, views reached from it, and two views loaded from asset bundles. Shown lists the
 * selectables of the visible views. View, BundleView, Back and Interact wire up the views, their
 * selectables and the actions those selectables trigger.
 */
using System;
using System.IO;
using System.Linq;
using UnityEngine;
using Norvonor.LPEngine;
using Norvonor.LPEngine.Actions;
using Norvonor.LPEngine.MVC;

namespace Example
{
    /// <summary>
    /// The scene's own action: prints its message, to show when an action runs.
    /// </summary>
    public class PrintAction : BaseAction
    {
        /// <summary>
        /// Filled through Scene.Set in MenuContexts; DoAction prints it each time it runs.
        /// </summary>
        [SerializeField]
        private string _message;

        public override void DoAction()
        {
            Console.WriteLine(_message);
        }
    }

    public static partial class Program
    {
        /// <summary>
        /// Steps a frame for each input line and prints what each context shows.
        /// </summary>
        private static void Menu()
        {
            (BaseViewContext main, BaseViewContext second) = MenuContexts();
            string line;
            // ReadLine gives null at the end of input, which ends the loop. Each line is trimmed,
            // and any line, even an unknown or empty one, still advances one frame.
            for (int frame = 1; (line = Console.ReadLine()?.Trim()) != null; frame++)
            {
                switch (line)
                {
                    case "up": case "down": case "left": case "right":
                        // Capitalises the first letter, turning "up" into "Up", the button names
                        // InputManager.GetDirectionDown reads.
                        Input.PressButton(char.ToUpper(line[0]) + line.Substring(1));
                        break;
                    case "interact":
                        // Submit and Cancel are the buttons InputManager reads for interact and
                        // back.
                        Input.PressButton("Submit");
                        break;
                    case "back":
                        Input.PressButton("Cancel");
                        break;
                    case "pause":
                        // PauseManager keeps its locks in a set, so pausing twice and then
                        // resuming once leaves the lock released.
                        GameManager.PAUSE.Pause(BaseViewContext.PAUSE_LOCK);
                        break;
                    case "resume":
                        GameManager.PAUSE.Resume(BaseViewContext.PAUSE_LOCK);
                        break;
                    case "exit":
                        main.ExitContext(null);
                        break;
                    case "enter":
                        main.EnterContext(null);
                        break;
                    case "closeall":
                        BaseViewContext.CloseAllContexts();
                        break;
                }
                // Steps one frame of 1/30 s after the input, so the press is seen during this
                // frame.
                Scene.Step(1 / 30f);
                Console.WriteLine($"Frame {frame} ({line}): {Shown(main)} | {Shown(second)}");
            }
        }

        /// <summary>
        /// Two contexts; the main one enters on start with a home view that leads to an options
        /// view, the second context, a view loaded from a bundle and one whose bundle is missing.
        /// </summary>
        internal static (BaseViewContext main, BaseViewContext second) MenuContexts()
        {
            Transform assets = Assets();
            BasicView shopPrefab = View(assets, "ShopView", "Buy", "Sell");
            // Writes the menus bundle under the streaming assets path, where AssetBundleManager
            // looks for bundle files. No file is made for the "missing" bundle.
            AssetBundle.Make(Path.Combine(Application.streamingAssetsPath, "menus"), shopPrefab.gameObject);

            var scene = new GameObject("Menu");
            // Kept inactive while the fields are filled, so every component wakes with its
            // references set.
            scene.SetActive(false);
            GameObject secondObject = Child(scene.transform, "Second menu");
            Transform secondRoot = Child(secondObject.transform, "Root").transform;
            BasicView secondView = View(secondRoot, "second", "Item");
            // The second context has one view, which is both its only view and its start view.
            BaseViewContext second = Scene.Set(secondObject.AddComponent<BaseViewContext>(),
                ("_contextRoot", secondRoot.gameObject), ("_views", new BaseView[] { secondView }), ("_startView", secondView));

            GameObject mainObject = Child(scene.transform, "Main menu");
            Transform mainRoot = Child(mainObject.transform, "Root").transform;
            // These labels are the names Interact looks up below to attach each action.
            BasicView home = View(mainRoot, "home", "Options", "Second menu", "Shop", "Offline shop");
            // The keys are what OpenViewAction and the bundle fallback name. Every view but home
            // gets a back action leading to home.
            BaseView[] views =
            {
                home,
                Back(View(mainRoot, "options", "Volume")),
                Back(BundleView(mainRoot, "shop", "menus")),
                Back(BundleView(mainRoot, "offline shop", "missing")),
                Back(View(mainRoot, "offline", "Retry")),
            };
            // Selecting Options opens the options view, and the PrintAction given as _onViewOpened
            // prints "Options opened".
            Interact<OpenViewAction>(home, "Options", ("_key", "options"), ("_onViewOpened", Scene.Set(home.gameObject.AddComponent<PrintAction>(), ("_message", "Options opened"))));
            Interact<EnterContextAction>(home, "Second menu", ("_context", second));
            Interact<OpenViewAction>(home, "Shop", ("_key", "shop"));
            Interact<OpenViewAction>(home, "Offline shop", ("_key", "offline shop"));
            // The clips follow the order of SoundKey (Move, Select, Cancel), because PlaySound
            // indexes the array by the enum value.
            var sounds = Scene.Set(mainObject.AddComponent<ContextSoundPlayer>(), ("_audioSource", mainObject.AddComponent<AudioSource>()),
                ("_clips", new[] { "move", "select", "cancel" }.Select(clip => new AudioClip { name = clip }).ToArray()));
            BaseViewContext main = Scene.Set(mainObject.AddComponent<BaseViewContext>(), ("_contextRoot", mainRoot.gameObject),
                ("_views", views), ("_startView", home), ("_contextSoundPlayer", sounds), ("_enterContextOnStart", true));
            // The callbacks are set before the scene is activated, so they are in place when the
            // components wake and the main context enters on start.
            main.OnContextOpened = () => Console.WriteLine("Main menu entered");
            main.OnContextClosed = () => Console.WriteLine("Main menu exited");
            scene.SetActive(true);
            return (main, second);
        }

        /// <summary>
        /// The context's shown views with their selectables, the selected one marked with *.
        /// </summary>
        internal static string Shown(BaseViewContext context)
        {
            // Without includeInactive, GetComponentsInChildren skips inactive objects, so only the
            // selectables of shown views are listed.
            var shown = context.GetComponentsInChildren<BaseViewSelectable>()
                .GroupBy(item => item.GetComponentInParent<BaseView>().gameObject.name)
                .Select(view => $"{view.Key} [{string.Join(", ", view.Select(item => item.gameObject.name + (Find(item.transform, "Highlight").gameObject.activeSelf ? "*" : "")))}]");
            return $"{context.gameObject.name}: {(shown.Any() ? string.Join(" ", shown) : "nothing shown")}";
        }

        /// <summary>
        /// A view on a RectTransform whose selectables, each with a hidden highlight, are linked
        /// top to bottom; the first is the start selectable.
        /// </summary>
        internal static BasicView View(Transform parent, string key, params string[] labels)
        {
            var view = new GameObject(key, typeof(RectTransform));
            view.transform.SetParent(parent, false);
            GameObject root = Child(view.transform, "Root");
            // At least one label is needed, since items[0] becomes the start selectable.
            BaseViewSelectable[] items = labels.Select(label => Child(root.transform, label).AddComponent<BaseViewSelectable>()).ToArray();
            for (int i = 0; i < items.Length; i++)
            {
                GameObject highlight = Child(items[i].transform, "Highlight");
                highlight.SetActive(false);
                // Only up and down are linked. The first item has no up and the last no down, so
                // OnSelectedUpdate returns false at either end, and left or right never moves.
                Scene.Set(items[i], ("_highlight", highlight), ("_up", i > 0 ? items[i - 1] : null), ("_down", i < items.Length - 1 ? items[i + 1] : null));
            }
            // The provider starts on the first item; OnSelectableUpdated later replaces it with
            // the latest selection.
            var provider = Scene.Set(view.AddComponent<BaseStartSelectableProvider>(), ("_startSelectable", items[0]));
            return Scene.Set(view.AddComponent<BasicView>(), ("_key", key), ("_root", root), ("_startSelectableProvider", provider));
        }

        /// <summary>
        /// A view loaded from the bundle, falling back to the "offline" view.
        /// </summary>
        internal static AssetBundleView BundleView(Transform parent, string key, string bundle)
        {
            GameObject view = Child(parent, key);
            GameObject container = Child(view.transform, "Container");
            // Both bundle views ask for the asset named ShopView, which is the prefab's name in
            // the menus bundle, and differ only in the bundle name. A loaded view is placed under
            // Container/Loaded.
            return Scene.Set(view.AddComponent<AssetBundleView>(), ("_key", key), ("_assetBundleName", bundle), ("_viewAssetName", "ShopView"),
                ("_containerRoot", container), ("_loadedViewParent", Child(container.transform, "Loaded").transform), ("_viewToLoadOnFail", "offline"));
        }

        /// <summary>
        /// Back on this view opens home again.
        /// </summary>
        private static BaseView Back(BaseView view)
        {
            // Puts the OpenViewAction on the view's own object and makes it the back action, so
            // back leads to the "home" key.
            return Scene.Set(view, ("_onBackButton", Scene.Set(view.gameObject.AddComponent<OpenViewAction>(), ("_key", "home"))));
        }

        /// <summary>
        /// Adds the action to the view's selectable of that label and makes it its interact action.
        /// </summary>
        private static T Interact<T>(BaseView view, string label, params (string field, object value)[] fields) where T : BaseAction
        {
            // Find searches the view's subtree depth-first by name, so the label must exist there.
            Transform item = Find(view.transform, label);
            var action = Scene.Set(item.gameObject.AddComponent<T>(), fields);
            // Setting _onInteract makes BaseViewSelectable.OnInteract run this action and report
            // the input as handled.
            Scene.Set(item.GetComponent<BaseViewSelectable>(), ("_onInteract", action));
            return action;
        }
    }
}
