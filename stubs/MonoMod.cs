// Stand-in for MonoMod's hooks, made with Harmony: the last hook added on a method is the outermost.
using System.Reflection;
using HarmonyLib;
namespace MonoMod.RuntimeDetour.HookGen
{
    public static class HookEndpointManager
    {
        static readonly Harmony harmony = new("MonoMod.RuntimeDetour.HookGen");
        static readonly Dictionary<MethodBase, List<Delegate>> hooks = new();
        static bool runOriginal;
        public static void Add(MethodBase method, Delegate hook)
        {
            if (!hooks.ContainsKey(method))
            {
                hooks[method] = new();
                harmony.Patch(method, new HarmonyMethod(typeof(HookEndpointManager), nameof(Prefix)));
            }
            hooks[method].Add(hook);
        }
        public static void Remove(MethodBase method, Delegate hook) => hooks[method].Remove(hook);
        static bool Prefix(MethodBase __originalMethod, object __instance)
        {
            if (runOriginal)
            {
                runOriginal = false;
                return true;
            }
            Call(__originalMethod, hooks[__originalMethod].Count - 1, __instance);
            return false;
        }
        static void Call(MethodBase method, int index, object self)
        {
            if (index < 0)
            {
                runOriginal = true;
                method.Invoke(self, null);
                return;
            }
            var hook = hooks[method][index];
            // Handles only instance methods with no arguments and no result, whereas MonoMod's
            // orig delegates pass arguments and return values through.
            Action<object> orig = next => Call(method, index - 1, next);
            hook.DynamicInvoke(Delegate.CreateDelegate(hook.Method.GetParameters()[0].ParameterType, orig.Target, orig.Method), self);
        }
    }
}
