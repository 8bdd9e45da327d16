/*
 * Loads an embedded asset bundle when the plugin starts and gives one of its materials the game's
 * standard shader. It also hooks language loading so the skin's name token gets a display string,
 * and it waits until the body catalog is ready before building the skin. The build runs under a
 * temporary hook that empties SkinDef's Awake. The new skin is appended to the CrocoBody model's
 * skin list and copied into the catalog's skin table. Each field assignment is wrapped so a
 * failure is logged with the field that broke. The static asset bundle must be loaded before the
 * shader swap and the skin build read from it.
 */
using System;
using System.Reflection;
using System.Linq;
using System.Collections.Generic;
using BepInEx;
using BepInEx.Logging;
using RoR2;
using RoR2.ContentManagement;
using UnityEngine;
using UnityEngine.AddressableAssets;
using Object = UnityEngine.Object;
using MonoMod.RuntimeDetour.HookGen;

namespace YoshiAcrid
{
    [BepInPlugin("com.GarbeNex.YoshiAcrid", "YoshiAcrid", "1.0.0")]

    public class YoshiAcridPlugin : BaseUnityPlugin
    {
        /// <summary>
        /// Collects each bundled material that was given the game's shader.
        /// </summary>
        private static readonly List<Material> materialsWithRoRShader = new List<Material>();

        /// <summary>
        /// Set once in Start and read by both the shader swap and the skin build, so neither may
        /// run before Start assigns it.
        /// </summary>
        private static AssetBundle assetBundle;

        internal static YoshiAcridPlugin Instance { get; private set; }
        /// <summary>
        /// The null-conditional yields null until Start assigns Instance, so logging through this
        /// must happen after Start.
        /// </summary>
        internal static ManualLogSource InstanceLogger => Instance?.Logger;

        private void Start()
        {
            Instance = this;

            // The stream only lives for the load call. The resulting bundle is kept in the static
            // field for later asset lookups.
            using (var assetStream = Assembly.GetExecutingAssembly().GetManifestResourceStream("YoshiAcrid.garbenexyoshiacrid"))
            {
                assetBundle = AssetBundle.LoadFromStream(assetStream);
            }

            // Deferred because BodyCatalogInit needs FindBodyPrefab and BodyCatalog.skins, which
            // rely on the catalog being populated.
            BodyCatalog.availability.CallWhenAvailable(BodyCatalogInit);

            // Detours Language.LoadStrings with LanguageLoadStrings, so the skin token is set
            // again on every call to LoadStrings.
            HookEndpointManager.Add(typeof(Language).GetMethod(nameof(Language.LoadStrings)), (Action<Action<Language>, Language>)LanguageLoadStrings);

            //Replaces in Editor Standard shader with one in the game.
            ReplaceShaders();
        }

        private static void ReplaceShaders()
        {
            LoadMaterialsWithReplacedShader("RoR2/Base/Shaders/HGStandard.shader", "Assets/Resources/YoshiMat.mat");
        }

        private static void LoadMaterialsWithReplacedShader(string shaderPath, params string[] materialPaths)
        {
            // WaitForCompletion blocks until the addressable shader has loaded, so the loop below
            // assigns a loaded shader rather than a pending one.
            var shader = Addressables.LoadAssetAsync<Shader>(shaderPath).WaitForCompletion();
            foreach (var materialPath in materialPaths)
            {
                var material = assetBundle.LoadAsset<Material>(materialPath);
                material.shader = shader;
                materialsWithRoRShader.Add(material);
            }
        }

        private static void LanguageLoadStrings(Action<Language> orig, Language self)
        {
            // The original load runs first, and the token is set afterward so the load cannot
            // overwrite it.
            orig.Invoke(self);
            self.SetStringByToken("GARBENEX_SKIN_YOSHISKINDEF_NAME", "Yoshi");
        }

        /// <summary>
        /// Never calls orig, so while this hook is installed SkinDef.Awake does nothing.
        /// </summary>
        private static void Nothing(Action<SkinDef> orig, SkinDef self) { }

        private static void BodyCatalogInit()
        {
            // Awake is a non-public instance method, so these binding flags are needed to find it.
            var skinDefAwakeMethodInfo = typeof(SkinDef).GetMethod("Awake", BindingFlags.Instance | BindingFlags.NonPublic);
            HookEndpointManager.Add(skinDefAwakeMethodInfo, (Action<Action<SkinDef>, SkinDef>)Nothing);

            // CreateInstance inside this call would trigger Awake. With the hook in place, Awake's
            // own logic does not run on the still-empty SkinDef.
            AddCrocoBodyYoshiSkinDefSkin();

            // AddCrocoBodyYoshiSkinDefSkin catches its own exceptions, so this removal is also
            // reached after a failed build. That restores Awake for later SkinDefs.
            HookEndpointManager.Remove(skinDefAwakeMethodInfo, (Action<Action<SkinDef>, SkinDef>)Nothing);
        }

        private static void AddCrocoBodyYoshiSkinDefSkin()
        {
            var bodyPrefabName = "CrocoBody";
            var skinName = "YoshiSkinDef";
            
            try
            {
                var body = BodyCatalog.FindBodyPrefab(bodyPrefabName);
                if (!body)
                {
                    InstanceLogger.LogWarning("Failed to add \"" + skinName + "\" skin because \"" + bodyPrefabName + "\" doesn't exist");
                    return;
                }

                var modelLocator = body.GetComponent<ModelLocator>();
                if (!modelLocator)
                {
                    InstanceLogger.LogWarning("Failed to add \"" + skinName + "\" skin to \"" + bodyPrefabName + "\" because it doesn't have \"ModelLocator\" component");
                    return;
                }

                // The model root supplies the skin's rootObject, its skin controller and the
                // renderers indexed below.
                var model = modelLocator.modelTransform.gameObject;

                var skinController = model ? model.GetComponent<ModelSkinController>() : null;
                if (!skinController)
                {
                    InstanceLogger.LogWarning("Failed to add \"" + skinName + "\" skin to \"" + bodyPrefabName + "\" because it doesn't have \"ModelSkinController\" component");
                    return;
                }

                // Passing true includes inactive renderers, so the indexes 2 and 3 used below
                // count inactive children too.
                var renderers = model.GetComponentsInChildren<Renderer>(true);

                var skin = ScriptableObject.CreateInstance<SkinDef>();

                // The label is passed along so that the FieldException handler can report which
                // field failed.
                TryCatchThrow("Icon", () => skin.icon = assetBundle.LoadAsset<Sprite>("Assets\\SkinMods\\YoshiAcrid\\Icons\\YoshiSkinDefIcon.png"));
                skin.name = skinName;
                skin.nameToken = "GARBENEX_SKIN_YOSHISKINDEF_NAME";
                skin.rootObject = model;

                // Indexing skins[0] throws if the controller has no skins, and that failure is
                // reported under this label.
                TryCatchThrow("Base Skins", () => skin.baseSkins = new[] { skinController.skins[0] });
                // FirstOrDefault returns null when no unlockable has that cached name, which
                // leaves unlockableDef null.
                TryCatchThrow("Unlockable Name", () => skin.unlockableDef = ContentManager.unlockableDefs.FirstOrDefault(def => def.cachedName == "Yoshi"));
                TryCatchThrow("Game Object Activations", () => skin.gameObjectActivations = Array.Empty<SkinDef.GameObjectActivation>());
                TryCatchThrow("Renderer Infos", () => skin.rendererInfos = new[] {
                    new CharacterModel.RendererInfo
                    {
                        // This is the same path passed to ReplaceShaders for the shader swap.
                        defaultMaterial = assetBundle.LoadAsset<Material>("Assets/Resources/YoshiMat.mat"),

                        defaultShadowCastingMode = UnityEngine.Rendering.ShadowCastingMode.On,
                        ignoreOverlays = false,

                        renderer = renderers[2]
                    }
                });

                // The second entry pairs renderers[3] with a null mesh instead of a replacement
                // model.
                TryCatchThrow("Mesh Replacements", () => skin.meshReplacements = new[]
                {
                    new SkinDef.MeshReplacement()
                    {
                        mesh = assetBundle.LoadAsset<Mesh>("Assets\\SkinMods\\YoshiAcrid\\Meshes\\yoshi.mesh"),

                        renderer = renderers[2]
                    },

                    new SkinDef.MeshReplacement()
                    {
                        mesh = null,
                        renderer = renderers[3]
                    }
                });

                TryCatchThrow("Minion Skin Replacements", () => skin.minionSkinReplacements = Array.Empty<SkinDef.MinionSkinReplacement>());
                TryCatchThrow("Projectile Ghost Replacements", () => skin.projectileGhostReplacements = Array.Empty<SkinDef.ProjectileGhostReplacement>());

                //Safety for if anyone has multiple skin mods
                Array.Resize(ref skinController.skins, skinController.skins.Length + 1);
                // After the resize, Length - 1 is the new slot. For example, 3 skins become 4 and
                // the new skin lands at index 3.
                skinController.skins[skinController.skins.Length - 1] = skin;

                // Array.Resize gives the controller a new array, so the catalog's entry for this
                // body is pointed at that array too.
                BodyCatalog.skins[(int)BodyCatalog.FindBodyIndex(body)] = skinController.skins;
            }
            catch (FieldException e)
            {
                // This handler precedes the general one because FieldException derives from
                // Exception. Its message is the field label and its inner exception is the cause.
                InstanceLogger.LogWarning("Failed to add \"" + skinName + "\" skin to \"" + bodyPrefabName + "\"");
                InstanceLogger.LogWarning("Field causing issue: " + e.Message);
                InstanceLogger.LogError(e.InnerException);
            }
            catch (Exception e)
            {
                InstanceLogger.LogWarning("Failed to add \"" + skinName + "\" skin to \"" + bodyPrefabName + "\"");
                InstanceLogger.LogError(e);
            }
        }

        /// <summary>
        /// Rewraps any exception from the action as a FieldException carrying the label. A null
        /// action does nothing.
        /// </summary>
        private static void TryCatchThrow(string message, Action action)
        {
            try
            {
                action?.Invoke();
            }
            catch (Exception e)
            {
                throw new FieldException(message, e);
            }
        }

        /// <summary>
        /// A private type that lets the outer handler tell field-assignment failures apart from
        /// other errors.
        /// </summary>
        private class FieldException : Exception
        {
            public FieldException(string message, Exception innerException) : base(message, innerException) { }
        }
    }
}
