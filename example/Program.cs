// Does Unity's part, as a scene would: builds the objects, sets their inspector fields, sends
// Unity's messages, and prints what each job of the two scripts produced.
using System;
using System.Collections.Generic;
using System.Linq;
using Assets.External_Assets.TSFX.core;
using Assets.Scripts.src.game.view;
using UnityEngine;
using UnityEngine.UI;

// DynamicMaterialMulti: an Image panel with a child of each kind.
GameObject panel = new GameObject("Panel");
// The panel starts inactive so that adding DynamicMaterialMulti below sends it no OnEnable,
// because the stub's AddComponent sends OnEnable only to a behaviour that is active and enabled.
// Styling first happens at SetActive(true).
panel.SetActive(false);
panel.AddComponent<Image>();
// Each child is parented under the panel. While the panel is inactive, reparenting changes no
// behaviour's enabled state, so no messages are sent.
GameObject Child(string name)
{
    GameObject child = new GameObject(name);
    child.transform.SetParent(panel.transform);
    return child;
}
Child("Same").AddComponent<Image>();
Image tinted = Child("Tinted").AddComponent<Image>();
tinted.color = new Color(1, 0.5f, 0.5f, 1);
Child("Raw").AddComponent<RawImage>();
Child("Sprite").AddComponent<SpriteRenderer>().color = new Color(0.5f, 1, 0.5f, 1);
Child("Text").AddComponent<Text>();
GameObject ignored = Child("Ignored");
ignored.AddComponent<Image>();
DynamicMaterialMulti multi = panel.AddComponent<DynamicMaterialMulti>();
// The child named Ignored is the listed one, and the tests expect it to keep its default material
// until SetIgnoreIngnoreList(true).
multi._IngonreList = new[] { ignored };

void Show(string step)
{
    Console.WriteLine("-- " + step);
    // The host's blend, grey, brightness and contrast are printed only while its material uses the
    // dynamic shader, because on UI/Default they are unset.
    Material host = panel.GetComponent<Image>().material;
    if (host.shader.name == "ts/dynamic/Dynamic")
        Console.WriteLine($"   host material: blend {host.GetInt("_SrcBlend")}/{host.GetInt("_DstBlend")}, grey {host.GetFloat("_Grey")}, brightness {host.GetFloat("_Brightness")}, contrast {host.GetFloat("_Contrast")}");
    // Graphics report material, which falls back to the shared UI/Default material when none is
    // set. Sprite renderers report sharedMaterial instead. Inactive children are included.
    IEnumerable<(string, Material, Color)> graphics = panel.transform.GetComponentsInChildren<Graphic>(true).Select(g => (g.gameObject.name, g.material, g.color))
        .Concat(panel.transform.GetComponentsInChildren<SpriteRenderer>(true).Select(s => (s.gameObject.name, s.sharedMaterial, s.color)));
    foreach ((string name, Material material, Color color) in graphics)
    {
        // MATERIAL_DEFAULT_NORMAL is matched by reference first because it is built on
        // ts/dynamic/Dynamic itself, and would otherwise print as a styled material.
        string shown = material == SharedMST.Instance.MATERIAL_DEFAULT_NORMAL ? "MATERIAL_DEFAULT_NORMAL" : material?.shader.name ?? "(none)";
        string keywords = string.Join(" ", new[] { "GREY", "MASK", "ONLY_DYNAMIC_VERTEX" }.Where(k => material != null && material.IsKeywordEnabled(k)));
        // Keywords and _Color are printed only for ts/ shaders. A null material shows as "(none)",
        // so it never reaches GetColor.
        string styled = shown.StartsWith("ts/") ? $", material [{keywords}] _Color {material.GetColor("_Color")}" : "";
        Console.WriteLine($"   {name,-8} {shown,-23} colour {color}{styled}");
    }
}

Show("before enabling: nothing styled");
panel.SetActive(true);
Show("1. enabled: styled");
multi.SetGrey(0.5f);
multi.SetBrightness(0.2f);
multi.SetContrast(2);
// Mode 2 is add. DynamicShaderCore writes _SrcBlend 5 (SrcAlpha) and _DstBlend 1 (One) for it,
// which Show prints as blend 5/1.
multi.SetBlendMode(2);
multi.SetMaskGui(true);
multi.color = new Color(0.5f, 0.5f, 1, 1);
multi.SetAlpha(0.8f);
Show("2. setters: grey 0.5, brightness 0.2, contrast 2, add blend, mask, colour (0.5, 0.5, 1), alpha 0.8");
multi.SetIgnoreIngnoreList(true);
Show("3. SetIgnoreIngnoreList(true): the listed child is styled too");
multi._RefreshPropertyInUpdate = true;
tinted.color = new Color(0, 1, 0, 1);
// SendMessage reaches only the panel's own components, so Update runs on DynamicMaterialMulti and
// the host Image, not on the children.
panel.SendMessage("Update");
Show("4. tinted child turned green, then one Update with _RefreshPropertyInUpdate");
multi._Contrast = 3;
// Setting a field directly restyles nothing by itself. OnValidate is sent here as the editor would
// send it after an inspector change.
panel.SendMessage("OnValidate");
Show("4. _Contrast 3, then OnValidate while enabled: restyled");
// In the stub, setting enabled to false sends OnDisable because isActiveAndEnabled goes from true
// to false.
multi.enabled = false;
Show("5. disabled: default materials back");
multi._Grey = 0.3f;
panel.SendMessage("OnValidate");
Show("4. OnValidate while disabled: nothing restyled");
multi.enabled = true;
Show("5. enabled again: restyled, the text's GREY included");
// The stub's Destroy sends OnDisable, since the script is enabled, then OnDestroy, and removes the
// script from the panel at once.
UnityEngine.Object.Destroy(multi);
Show("5. destroyed: default materials back");

// PoolFastGameObject: a tile template and a pool pointed at it.
GameObject template = new GameObject("Tile");
template.AddComponent<TileView>();
GameObject poolObject = new GameObject("Pool");
PoolFastGameObject pool = poolObject.AddComponent<PoolFastGameObject>();
pool._TemplateObject = template;
GameObject world = new GameObject("World");
List<TileView> taken = new List<TileView>();

// Take records each new tile once in taken, so a printed index names the same tile across calls. A
// tile handed out again prints its old index.
void Take(int count)
{
    List<int> got = new List<int>();
    for (int i = 0; i < count; i++)
    {
        TileView tile = pool.GetInstance();
        if (!taken.Contains(tile))
        {
            taken.Add(tile);
        }
        // Tiles are moved under World so that counting TileViews under the pool counts only the
        // waiting ones. The two counts then add up to all tiles made.
        tile.transform.SetParent(world.transform);
        got.Add(taken.IndexOf(tile));
    }
    Console.WriteLine($"   got tiles {string.Join(", ", got)}");
    int waiting = pool.GetComponentsInChildren<TileView>(true).Length;
    Console.WriteLine($"   pool active {poolObject.activeSelf}, tiles made {waiting + world.transform.GetComponentsInChildren<TileView>(true).Length}, waiting in the pool {waiting}");
}

Console.WriteLine("-- 1. GetInstance: one tile, then 25 more");
Take(1);
// The tests expect copies to be made 25 at a time. One tile and then 25 more gives two fills: 50
// made, 26 in World and 24 waiting.
Take(25);
taken[0].transform.localPosition = new Vector3(3, 2, 0);
taken[0].transform.localScale = new Vector3(2, 2, 1);
Console.WriteLine($"-- 2. tile 0 moved to {taken[0].transform.localPosition}, scaled {taken[0].transform.localScale}; SetToPool tiles 25, 0 and 0 again");
// Tile 0 is given back twice. The tests expect a tile given back twice to be handed out only once.
pool.SetToPool(taken[25]);
pool.SetToPool(taken[0]);
pool.SetToPool(taken[0]);
Console.WriteLine($"   tile 0 in pool {taken[0].InPool}, under {taken[0].transform.parent.gameObject.name}; waiting in the pool {pool.GetComponentsInChildren<TileView>(true).Length}");
Console.WriteLine("-- 2. GetInstance three times: the returned tiles first");
// Returned tiles 25 and 0 are expected before any fresh one, so the third tile is a new one and
// prints index 26.
Take(3);
// The expected values are (0, 0, 0) and (1, 1, 1), since TileView.Clean resets localPosition to
// zero and localScale to one.
Console.WriteLine($"   tile 0 at {taken[0].transform.localPosition}, scale {taken[0].transform.localScale}, in pool {taken[0].InPool}");
