/*
 * Builds an Acrid body with no extra skins, then loads the plug-in, fills BodyCatalog with the
 * body and loads the language strings, in that order. Main prints each skin's localized name and
 * the shader of the last skin's first material.
 */
using System;
using RoR2;
using UnityEngine;
using YoshiAcrid;

// The host's part, as BepInEx and the game would do it.
public static class Host
{
    public static GameObject Acrid(int renderers = 4)
    {
        var model = new GameObject("mdlCroco");
        model.AddComponent<ModelSkinController>().skins = new[] { new SkinDef { name = "skinCrocoDefault", nameToken = "SKIN_DEFAULT", rootObject = model } };
        // The Yoshi skin uses the renderers at indices 2 and 3. With fewer than four, the plug-in
        // reports an index error, as the tests' fault 3 case expects.
        for (var i = 0; i < renderers; i++) model.AddComponent<Renderer>();
        var body = new GameObject("CrocoBody");
        body.AddComponent<ModelLocator>().modelTransform = model.transform;
        return body;
    }

    public static Language Start(GameObject body)
    {
        new GameObject("BepInEx").AddComponent<YoshiAcridPlugin>();
        BodyCatalog.Init(body);
        var language = new Language();
        language.LoadStrings();
        return language;
    }

    public static void Main()
    {
        var body = Acrid();
        var language = Start(body);
        var skins = BodyCatalog.skins[BodyCatalog.FindBodyIndex(body)];
        foreach (var skin in skins) Console.WriteLine($"{skin.name}: {language.GetLocalizedStringByToken(skin.nameToken)}");
        // The tests read the Yoshi skin at index 1, right after the default skin that Acrid
        // builds, so here it is the last one.
        Console.WriteLine("Yoshi shader: " + skins[^1].rendererInfos[0].defaultMaterial.shader.name);
    }
}
