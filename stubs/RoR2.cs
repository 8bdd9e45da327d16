// Stand-in for Risk of Rain 2: only what the plug-in, the example and the tests call; SkinDef's Awake bakes from rootObject.
using System.Runtime.CompilerServices;
using UnityEngine;
namespace RoR2
{
    public struct ResourceAvailability
    {
        bool available;
        Action onAvailable;
        public void CallWhenAvailable(Action callback) { if (available) callback(); else onAvailable += callback; }
        public void MakeAvailable() { available = true; onAvailable?.Invoke(); onAvailable = null; }
    }
    public static class BodyCatalog
    {
        static GameObject[] bodyPrefabs = Array.Empty<GameObject>();
        public static SkinDef[][] skins;
        public static ResourceAvailability availability;
        public static GameObject FindBodyPrefab(string name) => bodyPrefabs.FirstOrDefault(body => body.name == name);
        public static int FindBodyIndex(GameObject body) => Array.IndexOf(bodyPrefabs, body);
        public static void Init(params GameObject[] bodies)
        {
            bodyPrefabs = bodies;
            skins = bodies.Select(body => body.GetComponent<ModelLocator>()?.modelTransform?.GetComponent<ModelSkinController>()?.skins ?? Array.Empty<SkinDef>()).ToArray();
            availability.MakeAvailable();
        }
    }
    public class Language
    {
        Dictionary<string, string> strings = new();
        /// <summary>
        /// Replaces the table with one fixed entry, whereas the game reads its strings from
        /// language files.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void LoadStrings() => strings = new() { ["SKIN_DEFAULT"] = "Default" };
        public void SetStringByToken(string token, string value) => strings[token] = value;
        public string GetLocalizedStringByToken(string token) => strings.GetValueOrDefault(token, token);
    }
    public class SkinDef : ScriptableObject
    {
        public Sprite icon;
        public string nameToken;
        public GameObject rootObject;
        public SkinDef[] baseSkins;
        public UnlockableDef unlockableDef;
        public GameObjectActivation[] gameObjectActivations;
        public CharacterModel.RendererInfo[] rendererInfos;
        public MeshReplacement[] meshReplacements;
        public MinionSkinReplacement[] minionSkinReplacements;
        public ProjectileGhostReplacement[] projectileGhostReplacements;
        [MethodImpl(MethodImplOptions.NoInlining)]
        void Awake() => _ = rootObject.transform;
        public struct GameObjectActivation { }
        public struct MeshReplacement { public Mesh mesh; public Renderer renderer; }
        public struct MinionSkinReplacement { }
        public struct ProjectileGhostReplacement { }
    }
    public class CharacterModel
    {
        public struct RendererInfo { public Material defaultMaterial; public UnityEngine.Rendering.ShadowCastingMode defaultShadowCastingMode; public bool ignoreOverlays; public Renderer renderer; }
    }
    public class ModelLocator : MonoBehaviour { public Transform modelTransform; }
    public class ModelSkinController : MonoBehaviour { public SkinDef[] skins; }
    public class UnlockableDef : ScriptableObject { public string cachedName; }
}
namespace RoR2.ContentManagement { public static class ContentManager { public static UnlockableDef[] unlockableDefs = Array.Empty<UnlockableDef>(); } }
