/*
 * Tests DynamicMaterialMulti through the stub engine. Each test gets a fresh inactive panel with a
 * host Image, children of each kind and one listed child. The test then drives OnEnable, setters,
 * Update, OnValidate, disabling and Destroy, and asserts on the materials, colours and keywords
 * that result. xUnit builds a new instance for every test, so panels are never shared, though
 * SharedMST's materials are. The final theory checks DynamicShaderCore's blend factors directly.
 */
using Assets.External_Assets.TSFX.core;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class DynamicMaterialMultiTests
{
    private static readonly Color Red = new Color(1, 0, 0, 1);
    private static readonly Color Half = new Color(0.5f, 0.5f, 0.5f, 1);

    private readonly GameObject panel = new GameObject("Panel");
    private readonly Image host;
    private readonly Image same;
    private readonly Image tinted;
    private readonly Text text;
    private readonly GameObject ignored;
    private readonly DynamicMaterialMulti multi;

    /// <summary>An inactive Image panel, as a scene holds it before OnEnable.</summary>
    public DynamicMaterialMultiTests()
    {
        // Deactivating the panel first means adding DynamicMaterialMulti below sends it no
        // OnEnable, so each test chooses when styling starts.
        panel.SetActive(false);
        host = panel.AddComponent<Image>();
        same = Child("Same").AddComponent<Image>();
        tinted = Child("Tinted").AddComponent<Image>();
        tinted.color = Red;
        text = Child("Text").AddComponent<Text>();
        ignored = Child("Ignored");
        ignored.AddComponent<Image>();
        multi = panel.AddComponent<DynamicMaterialMulti>();
        multi._IngonreList = new[] { ignored };
    }

    private GameObject Child(string name)
    {
        GameObject child = new GameObject(name);
        child.transform.SetParent(panel.transform);
        return child;
    }

    [Fact]
    public void EnablingStylesHostChildrenAndTexts()
    {
        // These values are set before activation so they are in place when OnEnable styles. Same
        // gets the script's colour, while tinted keeps red.
        multi._Color = Half;
        same.color = Half;
        multi._Brightness = 0.25f;
        panel.SetActive(true);

        Material main = host.material;
        Assert.Equal("ts/dynamic/Dynamic", main.shader.name);
        Assert.Equal(Half, host.color);
        // A child whose colour matches the script's shares the host's material. The red child gets
        // its own material with ONLY_DYNAMIC_VERTEX. Its _Color equals Red times Half channel by
        // channel, (1·0.5, 0·0.5, 0·0.5, 1·1) = (0.5, 0, 0, 1), while its vertex colour stays red.
        Assert.Same(main, same.material);
        Assert.NotSame(main, tinted.material);
        Assert.True(tinted.material.IsKeywordEnabled("ONLY_DYNAMIC_VERTEX"));
        Assert.Equal(Red, tinted.color);
        Assert.Equal(new Color(0.5f, 0, 0, 1), tinted.material.GetColor("_Color"));
        // Texts get their own ts/dynamic/TextColor material. With colour 0.5 and brightness 0.25,
        // the expected _Color is 0.75 in each colour channel.
        Assert.Equal("ts/dynamic/TextColor", text.material.shader.name);
        Assert.Equal(new Color(0.75f, 0.75f, 0.75f, 1), text.material.GetColor("_Color"));
    }

    [Fact]
    public void SettersWaitForOnEnableThenRestyle()
    {
        multi.SetGrey(0.5f);
        // Before OnEnable, a setter leaves the host on UI/Default. The grey value shows up only
        // once the panel becomes active.
        Assert.Equal("UI/Default", host.material.shader.name);

        panel.SetActive(true);
        Assert.True(host.material.IsKeywordEnabled("GREY"));
        Assert.True(text.material.IsKeywordEnabled("GREY"));

        // The expected alpha is 0.5, with each graphic keeping its own RGB: white for the host and
        // red for the tinted child.
        multi.SetAlpha(0.5f);
        Assert.Equal(new Color(1, 1, 1, 0.5f), host.material.GetColor("_Color"));
        Assert.Equal(new Color(1, 0, 0, 0.5f), tinted.material.GetColor("_Color"));
    }

    [Fact]
    public void IgnoreListKeepsDefaultUntilSwitchedOff()
    {
        panel.SetActive(true);
        Image listed = ignored.GetComponent<Image>();
        Assert.Equal("UI/Default", listed.material.shader.name);

        // Switching the list off styles the listed child like the host. Once its material is
        // cleared back to the default, a second call is expected to leave it on the default.
        multi.SetIgnoreIngnoreList(true);
        Assert.Same(host.material, listed.material);

        listed.material = null;
        multi.SetIgnoreIngnoreList(true);
        Assert.Equal("UI/Default", listed.material.shader.name);
    }

    [Fact]
    public void UpdateRestylesWhenAskedAndOnValidateOnlyWhileEnabled()
    {
        panel.SetActive(true);
        tinted.color = Half;
        // Without _RefreshPropertyInUpdate, Update is expected not to pick up the child's new
        // colour, so red remains.
        panel.SendMessage("Update");
        Assert.Equal(Red, tinted.material.GetColor("_Color"));

        multi._RefreshPropertyInUpdate = true;
        panel.SendMessage("Update");
        Assert.Equal(Half, tinted.material.GetColor("_Color"));

        multi.enabled = false;
        // While the script is disabled, OnValidate is expected to restyle nothing. Once it is
        // enabled again, OnValidate applies _Grey 0 and GREY is turned off.
        multi._Grey = 1;
        panel.SendMessage("OnValidate");
        Assert.Equal("UI/Default", host.material.shader.name);

        multi.enabled = true;
        multi._Grey = 0;
        panel.SendMessage("OnValidate");
        Assert.False(host.material.IsKeywordEnabled("GREY"));
    }

    [Fact]
    public void DisableAndDestroyPutDefaultsBackAndEnablingRestylesTextGrey()
    {
        multi._Grey = 0.5f;
        panel.SetActive(true);
        // Disabling puts the defaults back on host and text alike. Re-enabling must then apply
        // grey to the text again.
        panel.SetActive(false);
        Assert.Equal("UI/Default", host.material.shader.name);
        Assert.Equal("UI/Default", text.material.shader.name);

        panel.SetActive(true);
        Assert.True(text.material.IsKeywordEnabled("GREY"));
        Assert.Equal(0.5f, text.material.GetFloat("_Grey"));

        // In the stub, Destroy sends OnDisable and then OnDestroy. Afterwards the tinted child is
        // expected back on UI/Default.
        Object.Destroy(multi);
        Assert.Equal("UI/Default", tinted.material.shader.name);
    }

    [Fact]
    public void SpriteHostGetsSpriteDefaultAndChildSpritesNormal()
    {
        GameObject sprites = new GameObject("Sprites");
        SpriteRenderer spriteHost = sprites.AddComponent<SpriteRenderer>();
        GameObject child = new GameObject("Child");
        child.transform.SetParent(sprites.transform);
        SpriteRenderer spriteChild = child.AddComponent<SpriteRenderer>();
        // This object is active, so AddComponent enables the script at once, and the host and
        // child sprites are expected to share one material.
        sprites.AddComponent<DynamicMaterialMulti>();
        Assert.Same(spriteHost.sharedMaterial, spriteChild.sharedMaterial);

        // On disable, the host sprite is expected to get the shared Sprites/Default material and
        // the child MATERIAL_DEFAULT_NORMAL.
        sprites.SetActive(false);
        Assert.Same(SharedMST.Instance.MATERIAL_DEFAULT_SPRITE, spriteHost.sharedMaterial);
        Assert.Same(SharedMST.Instance.MATERIAL_DEFAULT_NORMAL, spriteChild.sharedMaterial);
    }

    /// <summary>
    /// Each row gives a mode and its expected _SrcBlend and _DstBlend as BlendMode values. Mode 0
    /// gives One 1 and Zero 0, mode 1 gives SrcAlpha 5 and OneMinusSrcAlpha 10, and mode 2 gives
    /// SrcAlpha 5 and One 1.
    /// </summary>
    [Theory]
    [InlineData(0, 1, 0)]
    [InlineData(1, 5, 10)]
    [InlineData(2, 5, 1)]
    public void BlendModesSetSourceAndDestination(int mode, int source, int destination)
    {
        DynamicShaderCore core = new DynamicShaderCore();
        core.SetBlendMode(mode);
        Assert.Equal(source, core.GetMaterial().GetInt("_SrcBlend"));
        Assert.Equal(destination, core.GetMaterial().GetInt("_DstBlend"));
    }
}
