// Stand-in for the Godot engine (not the engine's code): the object base, names, variants and
// collections, attributes, resource loading (there are no resource files, so nothing loads), and the
// small engine statics (GD, Engine, OS, Time).
using System.Collections;
using System.Runtime.InteropServices;

namespace Godot
{
    public class GodotObject : IDisposable
    {
        internal bool Freed;
        private bool _disposed;

        public virtual void _Notification(int what) { }

        public void Dispose()
        {
            _disposed = true;
            GC.SuppressFinalize(this);
        }

        public static bool IsInstanceValid(GodotObject? instance) => instance != null && !instance.Freed && !instance._disposed;
    }

    public class RefCounted : GodotObject { }

    public class Resource : RefCounted { }

    public class MainLoop : GodotObject { }

    public sealed class StringName
    {
        internal readonly string Text;

        internal StringName(string text) { Text = text ?? ""; }

        public static implicit operator StringName(string from) => new(from);

        public override string ToString() => Text;
    }

    public sealed class NodePath
    {
        internal readonly string Text;

        internal NodePath(string text) { Text = text ?? ""; }

        public static implicit operator NodePath(string from) => new(from);

        public override string ToString() => Text;
    }

    public readonly struct Variant
    {
        internal readonly object? Obj;

        internal Variant(object? obj) { Obj = obj; }

        public static implicit operator Variant(float from) => new(from);
        public static implicit operator Variant(string from) => new(from);
        public static implicit operator Variant(Color from) => new(from);
        public static implicit operator Variant(Vector3 from) => new(from);
        public static explicit operator Vector3(Variant from) => from.AsVector3();

        public Vector3 AsVector3() => Obj is Vector3 v ? v : default;

        public string AsString() => Obj switch
        {
            null => "<null>",
            string s => s,
            float f => f.ToString(System.Globalization.CultureInfo.InvariantCulture),
            Vector3 v => v.Format(),
            _ => Obj.ToString() ?? "",
        };
    }

    [AttributeUsage(AttributeTargets.Field | AttributeTargets.Property)]
    public sealed class ExportAttribute : Attribute
    {
        public ExportAttribute(PropertyHint hint = PropertyHint.None, string hintString = "") { }
    }

    [AttributeUsage(AttributeTargets.Class)]
    public sealed class ToolAttribute : Attribute { }

    [AttributeUsage(AttributeTargets.Class)]
    public sealed class ScriptPathAttribute : Attribute
    {
        public ScriptPathAttribute(string path) { }
    }

    public enum PropertyHint { None = 0 }

    public enum Error { Ok = 0, FileNotFound = 7 }

    public static class GD
    {
        /// <summary>
        /// In this stub the global generator starts from a fixed seed, so every run draws the same
        /// sequence of numbers, whereas Godot seeds its global generator randomly when the project
        /// starts.
        /// </summary>
        private static readonly Random Rng = new(20240601);

        public static float Randf() => (float)Rng.NextDouble();
        public static double RandRange(double from, double to) => from + (to - from) * Rng.NextDouble();

        public static T? Load<T>(string path) where T : class => ResourceLoader.Load<T>(path);

        public static void PushError(string message) => Console.Error.WriteLine($"ERROR: {message}");
        public static void PushWarning(string message) => Console.Error.WriteLine($"WARNING: {message}");
    }

    public static class ResourceLoader
    {
        public enum CacheMode { Reuse = 1 }
        public enum ThreadLoadStatus { InvalidResource = 0, Failed = 2, Loaded = 3 }

        // No resource files exist for the stand-in, so every lookup misses, as in a project without them.
        public static bool Exists(string path, string typeHint = "") => false;

        public static T? Load<T>(string path, string? typeHint = null, CacheMode cacheMode = CacheMode.Reuse) where T : class
        {
            GD.PushError($"Resource file not found: {path}");
            return null;
        }

        public static Error LoadThreadedRequest(string path, string typeHint = "", bool useSubThreads = false, CacheMode cacheMode = CacheMode.Reuse)
        {
            GD.PushError($"Resource file not found: {path}");
            return Error.FileNotFound;
        }

        public static ThreadLoadStatus LoadThreadedGetStatus(string path, Collections.Array? progress = null) => ThreadLoadStatus.InvalidResource;

        public static Resource? LoadThreadedGet(string path)
        {
            GD.PushError($"Resource was not requested for threaded loading: {path}");
            return null;
        }
    }

    public class PackedScene : Resource
    {
        public enum GenEditState { Disabled = 0 }

        // No scene file is ever loaded, so a packed scene is empty; the engine answers null for it.
        public Node Instantiate(GenEditState editState = GenEditState.Disabled)
        {
            GD.PushError("Failed to instantiate scene: the packed scene is empty.");
            return null!;
        }

        public T Instantiate<T>(GenEditState editState = GenEditState.Disabled) where T : class => (T)(object)Instantiate(editState);
    }

    public static class Engine
    {
        public static MainLoop? GetMainLoop() => SceneTree.Current;
    }

    public static class OS
    {
        /// <summary>
        /// In this stub "pc", "64", "debug" and "template" always answer true and any tag not
        /// listed answers false, whereas Godot reports the features of the actual build, export and
        /// platform it runs on.
        /// </summary>
        public static bool HasFeature(string tagName) => tagName switch
        {
            "pc" or "64" or "debug" or "template" => true,
            "linux" => OperatingSystem.IsLinux(),
            "windows" => OperatingSystem.IsWindows(),
            "macos" => OperatingSystem.IsMacOS(),
            "x86_64" => RuntimeInformation.ProcessArchitecture == Architecture.X64,
            "arm64" => RuntimeInformation.ProcessArchitecture == Architecture.Arm64,
            _ => false,
        };
    }

    public static class Time
    {
        // Ticks come from the frame clock of the SceneTree, so runs are deterministic.
        public static ulong GetTicksMsec() => (ulong)(SceneTree.ClockUsec / 1000);
    }
}

namespace Godot.Collections
{
    public sealed class Array
    {
        /// <summary>
        /// The untyped array here only holds its items internally and offers no public way to
        /// count, index or add to them, unlike Godot's untyped array.
        /// </summary>
        internal readonly List<Variant> Items = new();

        public Array() { }
    }

    public sealed class Array<T> : IEnumerable<T>
    {
        private readonly List<T> _items;

        internal Array(IEnumerable<T> items) { _items = new List<T>(items); }

        public int Count => _items.Count;

        public T this[int index]
        {
            get => _items[index];
            set => _items[index] = value;
        }

        public IEnumerator<T> GetEnumerator() => _items.GetEnumerator();
        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }

    public sealed class Dictionary
    {
        private static readonly object NullKey = new();
        private readonly Dictionary<object, Variant> _items = new();

        internal Dictionary() { }

        public int Count => _items.Count;

        public Variant this[Variant key]
        {
            get => _items.TryGetValue(key.Obj ?? NullKey, out Variant v) ? v : throw new KeyNotFoundException($"Key not found: {key.AsString()}");
            set => _items[key.Obj ?? NullKey] = value;
        }

        public bool TryGetValue(Variant key, out Variant value) => _items.TryGetValue(key.Obj ?? NullKey, out value);
    }
}
