/*
 * Applies one set of shader settings (blend mode, grey, colour, brightness, contrast, GUI mask) to
 * the renderer on this GameObject and to every Image, RawImage, SpriteRenderer and Text found
 * beneath it. Refresh configures a shared DynamicShaderCore and assigns it to the own renderer,
 * then the child passes give each child either that shared material or a cached per-child core
 * whose colour is the child's colour multiplied by _Color. Text children share a single material
 * that is driven through shader keywords and properties. The public setters store a value and
 * re-run Refresh once it has run at least once, and disabling or destroying the component puts
 * default materials back.
 */
using System.Collections.Generic;
using Assets.External_Assets.TSFX.core;
using UnityEngine;
using UnityEngine.UI;
using System.Linq;


[ExecuteInEditMode]
public partial class DynamicMaterialMulti : MonoBehaviour
{
    [Header("Blend Mode (0-None,1-Normal,2-Add)")]
    [Range(0, 2)]
    public int _BlendMode = 1;
    [Range(0, 1)]
    public float _Grey = 0;
    /// <summary>
    /// Grey value last written to the text material; it starts at 0, so a _Grey of 0 never touches
    /// the text material until some other value has been applied.
    /// </summary>
    private float m_GreyTextValue;
    /// <summary>
    /// Whether the GREY keyword is currently enabled on the text material, so the keyword is
    /// toggled only when it changes state.
    /// </summary>
    private bool m_GreyText;
    [Range(-1, 1)]
    public float _Brightness = 0;
    [Range(1, 10)]
    public float _Contrast = 1;
    public bool _MaskGuiMode = false;
    /// <summary>
    /// MASK state last applied to the text material; it starts false, so the keyword is written
    /// only after _MaskGuiMode first differs from false.
    /// </summary>
    private bool m_currentMaskGuiMode = false;

    private DynamicShaderCore m_mainMaterial = null;
    private SpriteRenderer m_spriteRenderer = null;
    private Image m_image = null;
    private RawImage m_rawImage = null;
    /// <summary>
    /// When true, objects in _IngonreList are processed like any other child instead of getting
    /// their default material back.
    /// </summary>
    private bool m_ignoreIgnoreList = false;

    public GameObject[] _IngonreList;

    /// <summary>
    /// Per-child caches for children whose colour differed from _Color when they were first seen;
    /// each holds that child's own DynamicShaderCore. Entries are added but never removed.
    /// </summary>
    private Dictionary<Image, ColorMaterialPair> dictImage;
    private Dictionary<RawImage, ColorMaterialPair> dictRawImage;
    private Dictionary<SpriteRenderer, ColorMaterialPair> dictSprite;

    /// <summary>
    /// Material shared by every non-ignored Text child; it is created only once at least one Text
    /// exists.
    /// </summary>
    private Material m_TextMaterial = null;

    public bool _RefreshPropertyInUpdate = false;

    /// <summary>
    /// Sets field defaults and creates the per-child caches before Unity deserialises the
    /// serialized values.
    /// </summary>
    public DynamicMaterialMulti()
    {
        _BlendMode = 1;
        _Color = new Color(1, 1, 1, 1);
        _Contrast = 1;

        dictImage = new Dictionary<Image, ColorMaterialPair>();
        dictRawImage = new Dictionary<RawImage, ColorMaterialPair>();
        dictSprite = new Dictionary<SpriteRenderer, ColorMaterialPair>();
    }

    /// <summary>
    /// Under ExecuteInEditMode this also runs in the editor, so enabling _RefreshPropertyInUpdate
    /// rebuilds every child's material each frame.
    /// </summary>
    void Update()
    {
        if (_RefreshPropertyInUpdate)
        {
            Refresh();
        }
    }

    /// <summary>
    /// Lazily creates the shared core and looks up the own renderer. The priority is
    /// SpriteRenderer, then Image, then RawImage, and the first one found receives the material and
    /// _Color. The Image lookup repeats on every call while no SpriteRenderer exists.
    /// </summary>
    public void Refresh()
    {
        if (m_mainMaterial == null)
        {
            m_mainMaterial = new DynamicShaderCore();
        }

        if (m_spriteRenderer == null)
        {
            m_spriteRenderer = GetComponent<SpriteRenderer>();
        }

        if (m_spriteRenderer == null)
        {
            m_image = GetComponent<Image>();
        }

        if (m_spriteRenderer == null && m_image == null)
        {
            m_rawImage = GetComponent<RawImage>();
        }

        m_mainMaterial.SetBlendMode(_BlendMode);
        m_mainMaterial.SetGrey(_Grey);
        m_mainMaterial.SetColor(_Color, false);
        m_mainMaterial.SetBrightness(_Brightness);
        m_mainMaterial.SetContrast(_Contrast);
        m_mainMaterial.SetMask(_MaskGuiMode);

        if (m_spriteRenderer != null)
        {
            m_spriteRenderer.sharedMaterial = m_mainMaterial.GetMaterial();
            m_spriteRenderer.color = this._Color;
        }
        else if (m_image != null)
        {
            m_image.material = m_mainMaterial.GetMaterial();
            m_image.color = this._Color;

        }
        else if (m_rawImage != null)
        {
            m_rawImage.material = m_mainMaterial.GetMaterial();
            m_rawImage.color = this._Color;
        }


        // GetComponentsInChildren includes this GameObject, so the child passes below also revisit
        // the own renderer. Its colour was just set to _Color, so it keeps the shared material.
        RefreshChilds();
    }

    private void RefreshChilds()
    {
        RefreshImages();
        RefreshRawImages();
        RefreshSpriteRenderers();
        RefreshText();
    }

    /// <summary>
    /// The MASK and GREY keywords and _Grey are written only when their tracked values change. The
    /// colour, however, is rewritten on every call.
    /// </summary>
    private void RefreshText()
    {
        Text[] texts = this.GetComponentsInChildren<Text>(true);

        if (texts.Length > 0)
        {
            if (m_TextMaterial == null)
            {
                m_TextMaterial = new Material(Shader.Find("ts/dynamic/TextColor"));
            }
        }

        if (m_TextMaterial != null)
        {
            if (m_currentMaskGuiMode != this._MaskGuiMode)
            {
                if (_MaskGuiMode)
                {
                    m_TextMaterial.EnableKeyword("MASK");
                }
                else
                {
                    m_TextMaterial.DisableKeyword("MASK");
                }
                m_currentMaskGuiMode = _MaskGuiMode;
            }
        }

        if (m_TextMaterial != null)
        {
            if (m_GreyTextValue != _Grey)
            {
                if (this._Grey != 0)
                {
                    if (m_GreyText == false)
                    {
                        m_TextMaterial.EnableKeyword("GREY");
                        m_GreyText = true;
                    }
                }
                else
                {
                    if (m_GreyText == true)
                    {
                        m_TextMaterial.DisableKeyword("GREY");
                        m_GreyText = false;
                    }
                }

                m_TextMaterial.SetFloat("_Grey", this._Grey);

                m_GreyTextValue = _Grey;
            }
        }

        if (m_TextMaterial != null)
        {
            // Brightness is added to each RGB channel and alpha is left as is. For example,
            // brightness 0.2 with _Color (0.5, 0.5, 0.5, 1) gives (0.7, 0.7, 0.7, 1).
            Color color = new Color(_Brightness + _Color.r, _Brightness + _Color.g, _Brightness + _Color.b, _Color.a);
            m_TextMaterial.SetColor("_Color", color);
        }



        foreach (var item in texts)
        {
            // Ignored objects are given their Graphic default material unless m_ignoreIgnoreList
            // overrides the list.
            if (m_ignoreIgnoreList == false && _IngonreList != null && _IngonreList.Contains(item.gameObject))
            {
                item.material = item.defaultMaterial;
            }
            else
            {
                item.material = m_TextMaterial;
            }
        }
    }

    /// <summary>
    /// Same flow as RefreshImages, but ignored sprites get the shared default sprite material
    /// assigned to sharedMaterial.
    /// </summary>
    private void RefreshSpriteRenderers()
    {
        SpriteRenderer[] spriteRenderers = this.GetComponentsInChildren<SpriteRenderer>(true);

        foreach (var item in spriteRenderers)
        {
            if (m_ignoreIgnoreList == false && _IngonreList != null && _IngonreList.Contains(item.gameObject))
            {
                item.sharedMaterial = SharedMST.Instance.MATERIAL_DEFAULT_SPRITE;
            }
            else
            {
                ColorMaterialPair entry = null;

                // A cache entry is created only the first time a sprite is seen with a colour
                // whose hash differs from _Color. A sprite first seen matching gets no entry until
                // a later call finds its colour different.
                if (dictSprite.ContainsKey(item) == false)
                {
                    if (_Color.GetHashCode() != item.color.GetHashCode())
                    {
                        entry = new ColorMaterialPair();
                        entry._Color = item.color;
                        entry._DynamicShader = new DynamicShaderCore();
                        entry._DynamicShader.SetOnlyDynamicShaderVertex(true);
                        dictSprite[item] = entry;
                    }
                }
                else
                {
                    entry = dictSprite[item];

                    entry._Color = item.color;
                }

                // When the colours match by hash, or there is no entry, the sprite uses the shared
                // material and its colour is forced to _Color.
                if (_Color.GetHashCode() == item.color.GetHashCode() || entry == null)
                {
                    item.material = this.m_mainMaterial.GetMaterial();
                    item.color = this._Color;
                }
                else
                {

                    if (item.color.GetHashCode() != entry._Color.GetHashCode())
                    {
                        entry._Color = item.color;
                    }

                    entry._DynamicShader.SetBlendMode(_BlendMode);
                    entry._DynamicShader.SetGrey(_Grey);
                    entry._DynamicShader.SetBrightness(_Brightness);
                    entry._DynamicShader.SetContrast(_Contrast);
                    entry._DynamicShader.SetMask(_MaskGuiMode);


                    // Component-wise product. For example, a sprite colour of (1, 0.5, 0, 1) times
                    // _Color (0.5, 0.5, 0.5, 1) gives (0.5, 0.25, 0, 1). The sprite's own colour
                    // is left unchanged and the tint is carried by its private material instead.
                    Color color = entry._Color * this._Color;

                    entry._DynamicShader.SetColor(color, false);

                    item.material = entry._DynamicShader.GetMaterial();
                }
            }
        }
    }

    /// <summary>
    /// Same per-child flow as RefreshImages, applied to RawImage components.
    /// </summary>
    private void RefreshRawImages()
    {
        RawImage[] rawImages = this.GetComponentsInChildren<RawImage>(true);

        foreach (var item in rawImages)
        {
            if (m_ignoreIgnoreList == false && _IngonreList != null && _IngonreList.Contains(item.gameObject))
            {
                item.material = item.defaultMaterial;
            }
            else
            {
                ColorMaterialPair entry = null;

                if (dictRawImage.ContainsKey(item) == false)
                {
                    if (_Color.GetHashCode() != item.color.GetHashCode())
                    {
                        entry = new ColorMaterialPair();
                        entry._Color = item.color;
                        entry._DynamicShader = new DynamicShaderCore();
                        entry._DynamicShader.SetOnlyDynamicShaderVertex(true);
                        dictRawImage[item] = entry;
                    }
                }
                else
                {
                    entry = dictRawImage[item];

                    entry._Color = item.color;
                }

                if (_Color.GetHashCode() == item.color.GetHashCode() || entry == null)
                {
                    item.material = this.m_mainMaterial.GetMaterial();
                    item.color = this._Color;
                }
                else
                {

                    if (item.color.GetHashCode() != entry._Color.GetHashCode())
                    {
                        entry._Color = item.color;
                    }

                    entry._DynamicShader.SetBlendMode(_BlendMode);
                    entry._DynamicShader.SetGrey(_Grey);
                    entry._DynamicShader.SetBrightness(_Brightness);
                    entry._DynamicShader.SetContrast(_Contrast);
                    entry._DynamicShader.SetMask(_MaskGuiMode);

                    Color color = entry._Color * this._Color;

                    entry._DynamicShader.SetColor(color, false);

                    item.material = entry._DynamicShader.GetMaterial();
                }


            }
        }
    }

    /// <summary>
    /// For each Image, colours are compared by GetHashCode. An Image whose colour matches _Color
    /// shares the main material, while a differing one gets a cached vertex-only core with the
    /// current settings and a multiplied colour.
    /// </summary>
    private void RefreshImages()
    {
        Image[] images = this.GetComponentsInChildren<Image>(true);

        foreach (var item in images)
        {
            if (m_ignoreIgnoreList == false && _IngonreList != null && _IngonreList.Contains(item.gameObject))
            {
                item.material = item.defaultMaterial;
            }
            else
            {
                ColorMaterialPair entry = null;

                if (dictImage.ContainsKey(item) == false)
                {
                    if (_Color.GetHashCode() != item.color.GetHashCode())
                    {
                        entry = new ColorMaterialPair();
                        entry._Color = item.color;
                        entry._DynamicShader = new DynamicShaderCore();
                        // Per-child cores are put in vertex-only mode, unlike the main core.
                        entry._DynamicShader.SetOnlyDynamicShaderVertex(true);
                        dictImage[item] = entry;
                    }
                }
                else
                {
                    entry = dictImage[item];

                    // The cached colour follows the Image's current colour, so a colour change
                    // made elsewhere is picked up on the next refresh.
                    entry._Color = item.color;
                }

                if (_Color.GetHashCode() == item.color.GetHashCode() || entry == null)
                {
                    item.material = this.m_mainMaterial.GetMaterial();
                    item.color = this._Color;
                }
                else
                {

                    if (item.color.GetHashCode() != entry._Color.GetHashCode())
                    {
                        entry._Color = item.color;
                    }

                    entry._DynamicShader.SetBlendMode(_BlendMode);
                    entry._DynamicShader.SetGrey(_Grey);
                    entry._DynamicShader.SetBrightness(_Brightness);
                    entry._DynamicShader.SetContrast(_Contrast);
                    entry._DynamicShader.SetMask(_MaskGuiMode);


                    Color color = entry._Color * this._Color;

                    entry._DynamicShader.SetColor(color, false);

                    item.material = entry._DynamicShader.GetMaterial();
                }
            }
        }
    }

    /// <summary>
    /// The setters in this group store the value and refresh only once m_mainMaterial exists, which
    /// means after the first Refresh (normally from OnEnable). Values set earlier are applied when
    /// that first Refresh runs.
    /// </summary>
    public void SetBlendMode(int type)
    {
        _BlendMode = type;

        if (m_mainMaterial != null)
        {
            Refresh();
        }
    }

    public void SetGrey(float grey)
    {
        _Grey = grey;

        if (m_mainMaterial != null)
        {
            Refresh();
        }
    }

    public void SetColor(Color color)
    {
        _Color = color;

        if (m_mainMaterial != null)
        {
            Refresh();
        }
    }

    /// <summary>
    /// Colour and colour both route through SetColor, so assigning either one triggers a refresh.
    /// </summary>
    public Color Color
    {
        set
        {
            SetColor(value);
        }
        get
        {
            return _Color;
        }
    }

    /// <summary>
    /// Only the alpha changes; the RGB of _Color is kept.
    /// </summary>
    public void SetAlpha(float alpha)
    {
        _Color = new Color(_Color.r, _Color.g, _Color.b, alpha);

        if (m_mainMaterial != null)
        {
            Refresh();
        }
    }

    public void SetBrightness(float brightness)
    {
        _Brightness = brightness;

        if (m_mainMaterial != null)
        {
            Refresh();
        }
    }

    public void SetContrast(float contrast)
    {
        _Contrast = contrast;

        if (m_mainMaterial != null)
        {
            Refresh();
        }
    }

    public void SetMaskGui(bool mask)
    {
        _MaskGuiMode = mask;

        if (m_mainMaterial != null)
        {
            Refresh();
        }
    }

    /// <summary>
    /// Refreshes only when the flag actually changes, and it does so even before the first Refresh
    /// has run.
    /// </summary>
    public void SetIgnoreIngnoreList(bool ignoreIgnoreList)
    {
        if (m_ignoreIgnoreList != ignoreIgnoreList)
        {
            m_ignoreIgnoreList = ignoreIgnoreList;
            Refresh();
        }
    }

    /// <summary>
    /// Skipped while the component is inactive or disabled, so inspector edits then only store
    /// values until OnEnable refreshes.
    /// </summary>
    void OnValidate()
    {
        if (this.isActiveAndEnabled == true)
        {
            Refresh();
        }
    }

    void OnEnable()
    {
        Refresh();
    }

    void OnDisable()
    {
        SetDefault();
    }

    void OnDestroy()
    {
        SetDefault();
    }

    /// <summary>
    /// The text tracking fields are reset because the text material is destroyed below. Without the
    /// reset, a freshly created material would not get its keywords reapplied on the next Refresh.
    /// </summary>
    private void SetDefault()
    {

        m_GreyText = false;
        m_GreyTextValue = 0;
        m_currentMaskGuiMode = false;

        if (m_spriteRenderer != null)
        {
            m_spriteRenderer.sharedMaterial = SharedMST.Instance.MATERIAL_DEFAULT_SPRITE;
        }
        else if (m_image != null)
        {
            m_image.material = SharedMST.Instance.MATERIAL_DEFAULT_SPRITE;
        }
        else if (m_rawImage != null)
        {
            m_rawImage.material = SharedMST.Instance.MATERIAL_DEFAULT_SPRITE;
        }

        // A null material makes each Text fall back to its default material.
        Text[] texts = this.GetComponentsInChildren<Text>(true);

        foreach (var item in texts)
        {
            item.material = null;
        }

        if (m_TextMaterial != null)
        {
            Destroy(m_TextMaterial);
        }

        m_TextMaterial = null;

        // Because this search includes this GameObject, an own Image or RawImage is set to null
        // here, overriding the default sprite material assigned above.
        Image[] images = this.GetComponentsInChildren<Image>(true);

        foreach (var item in images)
        {
            item.material = null;
        }

        RawImage[] rawimages = this.GetComponentsInChildren<RawImage>(true);

        foreach (var item in rawimages)
        {
            item.material = null;
        }


        SpriteRenderer[] spriteRenderers = this.GetComponentsInChildren<SpriteRenderer>(true);

        // The own SpriteRenderer keeps the default sprite material set above, while child sprites
        // get the default normal material.
        foreach (var item in spriteRenderers.Where(item => item != m_spriteRenderer))
        {
            item.material = SharedMST.Instance.MATERIAL_DEFAULT_NORMAL;
        }
    }

    /// <summary>
    /// Lower-case alias of Colour with the same SetColor behaviour.
    /// </summary>
    public Color color
    {
        get
        {
            return _Color;
        }
        set
        {
            SetColor(value);
        }
    }
}

partial class ColorMaterialPair
{
    /// <summary>
    /// Private shader core for one child whose colour differs from the component colour, reused on
    /// every refresh.
    /// </summary>
    public DynamicShaderCore _DynamicShader;
}
