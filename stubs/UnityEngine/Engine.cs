// Stand-in for the game engine (not the engine itself): logging, time, random numbers, input
// buttons, audio and asset bundles, each writing to the console what the player would notice.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace UnityEngine
{
    [AttributeUsage(AttributeTargets.Field)]
    public class SerializeField : Attribute
    {
    }

    public abstract class PropertyAttribute : Attribute
    {
    }

    public class HeaderAttribute : PropertyAttribute
    {
        public readonly string header;

        public HeaderAttribute(string header)
        {
            this.header = header;
        }
    }

    public static class Debug
    {
        public static void Log(object message) => Console.WriteLine(message);

        public static void LogWarning(object message) => Console.WriteLine("Warning: " + message);

        public static void LogWarningFormat(string format, params object[] args) => LogWarning(string.Format(format, args));

        public static void LogError(object message) => Console.WriteLine("Error: " + message);
    }

    public static class Time
    {
        public static float deltaTime { get; internal set; }

        public static int frameCount { get; internal set; }
    }

    public static class Random
    {
        private static System.Random _random = new System.Random();

        public static void InitState(int seed) => _random = new System.Random(seed);

        public static float Range(float minInclusive, float maxInclusive) => minInclusive + (float)_random.NextDouble() * (maxInclusive - minInclusive);

        public static int Range(int minInclusive, int maxExclusive) => maxExclusive > minInclusive ? _random.Next(minInclusive, maxExclusive) : minInclusive;
    }

    public static class Input
    {
        private static readonly HashSet<string> _pressed = new HashSet<string>();
        private static readonly HashSet<string> _down = new HashSet<string>();

        /// <summary>
        /// True during the frame in which the button was pressed.
        /// </summary>
        public static bool GetButtonDown(string buttonName) => _down.Contains(buttonName);

        /// <summary>
        /// Stand-in only, the host's part: presses a button for the next frame.
        /// </summary>
        public static void PressButton(string buttonName) => _pressed.Add(buttonName);

        internal static void NextFrame()
        {
            _down.Clear();
            _down.UnionWith(_pressed);
            _pressed.Clear();
        }
    }

    public static class Application
    {
        public static string streamingAssetsPath => "Assets/StreamingAssets";
    }

    public class AudioClip : Object
    {
    }

    public class AudioSource : Behaviour
    {
        public void PlayOneShot(AudioClip clip) => Console.WriteLine("Sound: " + clip.name);
    }

    public class AssetBundle : Object
    {
        private static readonly Dictionary<string, AssetBundle> _made = new Dictionary<string, AssetBundle>();
        private Object[] _assets;

        /// <summary>
        /// Stand-in only, the host's part: makes a bundle of these assets at the path, or puts
        /// them in the bundle already made there.
        /// </summary>
        public static void Make(string path, params Object[] assets)
        {
            if (!_made.ContainsKey(path))
            {
                _made.Add(path, new AssetBundle { name = Path.GetFileName(path) });
            }
            _made[path]._assets = assets;
        }

        public static AssetBundle LoadFromFile(string path)
        {
            if (_made.TryGetValue(path, out var bundle))
            {
                return bundle;
            }
            Debug.LogError("Unable to open archive file: " + path);
            return null;
        }

        public T LoadAsset<T>(string name) where T : Object => _assets.OfType<T>().FirstOrDefault(asset => asset.name == name);
    }
}
