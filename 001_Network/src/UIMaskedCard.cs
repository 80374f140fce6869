/*
 * Renders a UI image through a card-mask shader. LoadMaterial gives UISpecialMaterial two
 * callbacks: LoadSpecialMaterial builds the Material with the mask texture, and LoadShader picks
 * one of three shaders. Before each render, OnWillRenderObject copies the current sprite's atlas
 * texture and UV rect into that material.
 */
using UnityEngine;

public class UIMaskedCard : UIImage
{
    private UIMaterial m_Material;

    public static UIMaskedCard Create(UINode _Group, string _ID, Rect _Rect, UIStyle _Style)
    {
        UIMaskedCard element = UITools.CreateObject<UIMaskedCard>(_Group, _ID);
        element.Create(_Rect, UIStyleStateType.Normal, false, _Style, true, false);

        return element;
    }

    protected override void OnWillRenderObject()
    {
        base.OnWillRenderObject();

        if (ExtensionUINode.IsNotNULL(this) && HasSprite && HasMaterial)
        {
            // This runs on every render, not once at load, so a sprite or atlas change after the
            // material is built still shows. It is skipped until both a valid sprite and a built
            // material exist.
            m_MaterialDescr.Material.SetTexture("_MainTex", Sprite.Atlas.Texture);
            m_MaterialDescr.Material.SetVector("_MainTexRect", ExtensionRect.ToVector4(Sprite.UVs));
        }
    }

    protected override UIMaterial LoadMaterial() 
    {
        return new UISpecialMaterial(LoadSpecialMaterial, LoadShader, GetAttributes(), false);
    }

    private Material LoadSpecialMaterial(UIMaterial _Material)
    {
        Shader shader = LoadShader(_Material, _Material.ForceBlendMode);
        Material material = new Material(shader);
        material.SetTexture("_MaskTex", CardMask);
        material.SetVector("_Offset", new Vector4(0f, -0.003f, 0f, 0f));
        material.SetFloat("_Size", 0.06f);
        return material;
    }

    private Shader LoadShader(UIMaterial _Material, bool _Force)
    {
        if (HasClipping)
        {
            // The choice is recorded on the material: the no-stencil clip shader is used when the
            // stencil buffer is unsupported or the caller forces it, and the stencil clip shader
            // otherwise.
            _Material.UseTexClip = !HasStencil || _Force;
            return _Material.UseTexClip ? Shader.Find("UI/MaskedCardClip_NoStencil") : Shader.Find("UI/MaskedCardClip");
        }

        return Shader.Find("UI/MaskedCard");
    }

    private bool HasStencil
    {
        get { return GameSettings.IsSupportStencilBuffer; }
    }

    private bool HasClipping
    {
        get
        {
            UIAttribute attribute = GetAttributes()[UIAttributeClipping.ID];
            // Clipping counts only when the attribute exists, its root node is alive, and that
            // root has clipping enabled.
            return attribute != null && ExtensionUINode.IsNotNULL(attribute.Root) && attribute.Root.IsEnabledAttribute(UIAttributeClipping.ID);
        }
    }

    private bool HasSprite
    {
        get { return Sprite != null && Sprite.Valid; }
    }

    private bool HasMaterial
    {
        get { return m_MaterialDescr != null && m_MaterialDescr.Material != null; }
    }

    private Texture CardMask
    {
        get { return Resources.Load<Texture>("card_mask"); }
    }
}
