/*
 * Dresses a weapon model for the graphics setting. On enable it loads each named texture from
 * Resources into the matching high- and low-quality materials, then assigns one set to whichever
 * renderers are present. On disable it clears those textures again.
 */
using UnityEngine;
using ServerClientCommon;

public class DatabaseWeapon : MonoBehaviour
{
    [Header("Database ----------------------------------------------")]
    public Database.WeaponCat Category;

    public SkinnedMeshRenderer WeaponSkinRenderer;
    public SkinnedMeshRenderer HandRenderer;
    public MeshRenderer WeaponMeshRenderer;

    public SkinnedMeshRenderer ShieldRenderer;

    public Material[] HQMaterials;
    public Material[] LQMaterials;
    public string[] TextureNames;

    public Material HQHand;
    public Material LQHand;

    #region methods
    public void OnEnable()
    {
        LoadTextures();
        // A missing "Graphic" key reads as 0, which selects the low-quality set; a value of 2 or
        // more selects high quality.
        if (PlayerPrefs.GetInt("Graphic") >= 2)
        {
            if (WeaponSkinRenderer != null)
                WeaponSkinRenderer.materials = HQMaterials;
            if (WeaponMeshRenderer != null)
                WeaponMeshRenderer.materials = HQMaterials;

            if (HandRenderer != null)
                HandRenderer.material = HQHand;
        }
        else
        {
            if (WeaponSkinRenderer != null)
                WeaponSkinRenderer.materials = LQMaterials;
            if (WeaponMeshRenderer != null)
                WeaponMeshRenderer.materials = LQMaterials;

            if (HandRenderer != null)
                HandRenderer.material = LQHand;
        }
    }
    public void OnDisable()
    {
        UnloadTextures();
    }
    public void LoadTextures()
    {
        // Index i of TextureNames feeds index i of both material arrays, so each array needs at
        // least as many entries as there are names.
        for (int i = 0; i < TextureNames.Length; i++)
        {
            Texture tex = (Resources.Load(string.Format("WeaponTextures/{0}", TextureNames[i])) as Texture);
            HQMaterials[i].SetTexture("_MainTex", tex);
            LQMaterials[i].SetTexture("_MainTex", tex);
        }
    }
    public void UnloadTextures()
    {
        for (int i = 0; i < TextureNames.Length; i++)
        {
            HQMaterials[i].SetTexture("_MainTex", null);
            LQMaterials[i].SetTexture("_MainTex", null);
        }
    }
    #endregion
}
