// Stand-in for the Unity engine: only what the plug-in, the example and the tests call.
using System.Reflection;
namespace UnityEngine
{
    /// <summary>
    /// Only a null check here, whereas Unity's bool conversion also gives false for destroyed
    /// objects.
    /// </summary>
    public class Object { public string name; public static implicit operator bool(Object o) => o != null; }
    public class Component : Object { public GameObject gameObject; public T GetComponent<T>() => gameObject.GetComponent<T>(); }
    public class MonoBehaviour : Component { }
    public class Transform : Component { }
    public class Renderer : Component { }
    public class Shader : Object { }
    public class Material : Object { public Shader shader; }
    public class Mesh : Object { }
    public class Sprite : Object { }
    public class GameObject : Object
    {
        readonly List<Component> components = new();
        public readonly Transform transform;
        public GameObject(string name) { this.name = name; transform = AddComponent<Transform>(); }
        public T AddComponent<T>() where T : Component, new()
        {
            var component = new T { gameObject = this };
            components.Add(component);
            Run(component, "Awake");
            // Unity calls Start later, before the first frame update, not at once like this.
            Run(component, "Start");
            return component;
        }
        public T GetComponent<T>() => components.OfType<T>().FirstOrDefault();
        /// <summary>
        /// Returns only the object's own components, whereas Unity also searches child objects.
        /// </summary>
        public T[] GetComponentsInChildren<T>(bool includeInactive) => components.OfType<T>().ToArray();
        internal static void Run(object target, string message) => target.GetType().GetMethod(message, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)?.Invoke(target, null);
    }
    public class ScriptableObject : Object
    {
        public static T CreateInstance<T>() where T : ScriptableObject, new() { var instance = new T(); GameObject.Run(instance, "Awake"); return instance; }
    }
    public class AssetBundle : Object
    {
        readonly Dictionary<string, Object> assets = new();
        public static AssetBundle LoadFromStream(Stream stream)
        {
            var bundle = new AssetBundle();
            // Each text line becomes an asset name, whereas Unity reads a binary bundle.
            foreach (var line in new StreamReader(stream).ReadToEnd().Split('\n', StringSplitOptions.RemoveEmptyEntries | StringSplitOptions.TrimEntries)) bundle.assets[line] = null;
            return bundle;
        }
        public T LoadAsset<T>(string name) where T : Object, new() => assets.TryGetValue(name, out var asset) ? (T)(assets[name] = asset ?? new T { name = name }) : null;
    }
}
namespace UnityEngine.Rendering { public enum ShadowCastingMode { Off, On } }
namespace UnityEngine.AddressableAssets
{
    public static class Addressables
    {
        static readonly Dictionary<object, Object> assets = new();
        public static Handle<T> LoadAssetAsync<T>(object key) where T : Object, new() => new((T)(assets.TryGetValue(key, out var asset) ? asset : assets[key] = new T { name = $"{key}" }));
    }
    public record Handle<T>(T Result) { public T WaitForCompletion() => Result; }
}
