// The start: does the engine host's part for each scene. It builds the scene in code, fills the
// components' serialized fields as a scene load does, then runs the frame loop on the engine
// stand-in (stubs/UnityEngine) and prints what a player would see.
using System;
using System.Globalization;
using UnityEngine;

namespace Example
{
    public static partial class Program
    {
        private const string Usage = "Scenes: highway DISTANCE SPEED FRAMES | transition DISTANCE SPEED FRAMES STAGE2TIME | tester | menu (one input line a frame)";

        public static void Main(string[] args)
        {
            UnityEngine.Random.InitState(7);
            switch (args.Length > 0 ? args[0] : "")
            {
                case "highway":
                    Highway(Number(args, 1), Number(args, 2), (int)Number(args, 3), null);
                    break;
                case "transition":
                    Highway(Number(args, 1), Number(args, 2), (int)Number(args, 3), Number(args, 4));
                    break;
                case "tester":
                    Tester();
                    break;
                case "menu":
                    Menu();
                    break;
                default:
                    Console.WriteLine(Usage);
                    break;
            }
        }

        private static float Number(string[] args, int index)
        {
            return float.Parse(args[index], CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// A new object under the parent, at the local position.
        /// </summary>
        internal static GameObject Child(Transform parent, string name, Vector3 localPosition = default)
        {
            var child = new GameObject(name);
            child.transform.SetParent(parent, false);
            child.transform.localPosition = localPosition;
            return child;
        }

        /// <summary>
        /// Prefabs live under an inactive holder, so they get no Awake or Update, as assets don't.
        /// </summary>
        internal static Transform Assets()
        {
            var assets = new GameObject("Assets");
            assets.SetActive(false);
            return assets.transform;
        }

        internal static Transform Find(Transform parent, string name)
        {
            foreach (Transform child in parent)
            {
                Transform found = child.gameObject.name == name ? child : Find(child, name);
                if (found != null)
                {
                    return found;
                }
            }
            return null;
        }
    }
}
