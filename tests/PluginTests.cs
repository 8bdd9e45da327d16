/*
 * Runs Host.Start on built Acrid bodies and checks the Yoshi skin's shader, its localized name,
 * its links to the default skin and renderers, and the log text for each broken setup.
 */
using System;
using RoR2;
using UnityEngine;
using Xunit;

public class PluginTests
{
    /// <summary>
    /// Because availability is static, a previous test's MakeAvailable would make new callbacks run
    /// at once. Resetting it makes them wait for this test's Init.
    /// </summary>
    public PluginTests() => BodyCatalog.availability = default;

    [Fact]
    public void StartGivesTheYoshiMaterialTheGamesShader()
    {
        Host.Start(Host.Acrid());
        Assert.Equal("RoR2/Base/Shaders/HGStandard.shader", BodyCatalog.skins[0][1].rendererInfos[0].defaultMaterial.shader.name);
    }

    [Fact]
    public void LoadedStringsNameTheSkinYoshi()
    {
        var language = Host.Start(Host.Acrid());
        Assert.Equal("Default", language.GetLocalizedStringByToken("SKIN_DEFAULT"));
        Assert.Equal("Yoshi", language.GetLocalizedStringByToken("GARBENEX_SKIN_YOSHISKINDEF_NAME"));
    }

    [Fact]
    public void AcridGetsTheYoshiSkin()
    {
        var body = Host.Acrid();
        Host.Start(body);
        var model = body.GetComponent<ModelLocator>().modelTransform;
        var renderers = model.gameObject.GetComponentsInChildren<Renderer>(true);
        var skins = model.GetComponent<ModelSkinController>().skins;
        var (yoshi, meshes) = (skins[1], skins[1].meshReplacements);
        // Tuple equality compares the arrays by reference, so the catalog must hold the very array
        // now on the controller.
        Assert.Equal((skins, skins[0], renderers[2], renderers[2], renderers[3], null), (BodyCatalog.skins[0], yoshi.baseSkins[0], yoshi.rendererInfos[0].renderer, meshes[0].renderer, meshes[1].renderer, meshes[1].mesh));
        Assert.NotNull(meshes[0].mesh);
        // A bare SkinDef has no rootObject, so Awake fails, and MethodInfo.Invoke wraps that
        // failure, hence ThrowsAny.
        Assert.ThrowsAny<Exception>(ScriptableObject.CreateInstance<SkinDef>);
    }

    [Theory]
    [InlineData(0, "\"CrocoBody\" doesn't exist")]
    [InlineData(1, "have \"ModelLocator\"")]
    [InlineData(2, "have \"ModelSkinController\"")]
    [InlineData(3, "Renderer Infos\n[Error  :YoshiAcrid] System.Index")]
    [InlineData(4, "\"CrocoBody\"\n[Error  :YoshiAcrid] System.NullRef")]
    public void FailuresAreReported(int fault, string report)
    {
        // Fault 0 renames the body, 1 drops the ModelLocator, 2 uses a model without
        // ModelSkinController, 3 keeps two renderers and 4 clears the model.
        var body = fault == 1 ? new GameObject("CrocoBody") : Host.Acrid(fault == 3 ? 2 : 4);
        if (fault == 0) body.name = "ClayBody";
        if (fault is 2 or 4) body.GetComponent<ModelLocator>().modelTransform = fault == 2 ? new GameObject("mdlClay").transform : null;
        // The logger writes to the console with a padded prefix, for example "[Error
        // :YoshiAcrid]".
        var log = new System.IO.StringWriter();
        Console.SetOut(log);
        Host.Start(body);
        Assert.Contains(report, log.ToString());
    }
}
