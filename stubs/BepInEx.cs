// Stand-in for BepInEx: the plug-in attribute, its base class and the console logger.
using System.Reflection;
namespace BepInEx
{
    public class BepInPlugin(string GUID, string Name, string Version) : Attribute { public readonly string GUID = GUID, Name = Name, Version = Version; }
    public class BaseUnityPlugin : UnityEngine.MonoBehaviour
    {
        protected Logging.ManualLogSource Logger { get; }
        protected BaseUnityPlugin() => Logger = new(GetType().GetCustomAttribute<BepInPlugin>().Name);
    }
}
namespace BepInEx.Logging
{
    public class ManualLogSource(string sourceName)
    {
        public void LogWarning(object data) => Log("Warning", data);
        public void LogError(object data) => Log("Error", data);
        /// <summary>
        /// Prints directly here, whereas BepInEx's ManualLogSource raises an event for registered
        /// listeners.
        /// </summary>
        void Log(string level, object data) => Console.WriteLine($"[{level,-7}:{sourceName,10}] {data}");
    }
}
