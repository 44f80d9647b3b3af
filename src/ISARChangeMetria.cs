/*
 * Replaces the main texture of named materials on every mesh renderer and skinned mesh renderer
 * beneath this object. The texture is either passed in directly or looked up by name in a loaded
 * image set. Renderers are gathered once in Awake, so renderers added to the hierarchy later are
 * never changed.
 */
using UnityEngine;

public class ISARChangeMetria : MonoBehaviour {
    private MeshRenderer[] meshRenderers = null;
    private SkinnedMeshRenderer[] skinnedMeshs = null;

    private void Awake() {
        meshRenderers = this.gameObject.GetComponentsInChildren<MeshRenderer>();
        skinnedMeshs = this.gameObject.GetComponentsInChildren<SkinnedMeshRenderer>();
	}

    /// <summary>
    /// Does nothing when the handler is null or holds no texture with that name.
    /// </summary>
    public void ChangeMaterialImg(string materialName, string pngName, ISARImgDataHandler imgData) {
        if(imgData != null) {
            Texture tex = imgData.findPng(pngName);
            if(tex != null) {
                ChangeMaterialImg(materialName, tex);
            }
        }
    }

    /// <summary>
    /// Spaces are removed from both names and any (Instance) suffix is stripped from material
    /// names, so a request for Body matches a material named Body (Instance). Every matching
    /// material on every renderer gets the texture, not just the first.
    /// </summary>
    public void ChangeMaterialImg(string materialName, Texture png) {
        if(png == null) {
            return;
        }
        while(materialName.IndexOf(" ") >= 0) {
            materialName = materialName.Replace(" ", string.Empty);
        }
        bool isRight = false;
        if(meshRenderers != null && meshRenderers.Length > 0) {
            for (int i = 0; i < meshRenderers.Length; i++) {
                // Reading materials gives each renderer its own material instances, so the change
                // does not reach other objects that share the original material asset.
                Material[] mats = meshRenderers[i].materials;
                for (int j = 0; j < mats.Length; j++) {
                    string name = mats[j].name;
                    name = name.Replace("(Instance)", string.Empty);
                    while(name.IndexOf("(Instance)") >= 0) {
                        name = name.Replace("(Instance)", string.Empty);
                    }
                    while(name.IndexOf(" ") >= 0) {
                        name = name.Replace(" ", string.Empty);
                    }
                    if(name == materialName) {
                        mats[j].mainTexture = png;
                        isRight = true;
                    }
                }
            }
        }
        if (skinnedMeshs != null && skinnedMeshs.Length > 0) {
            for (int i = 0; i < skinnedMeshs.Length; i++) {
                Material[] mats = skinnedMeshs[i].materials;
                for (int j = 0; j < mats.Length; j++) {
                    string name = mats[j].name;
                    name = name.Replace("(Instance)", string.Empty);
                    while (name.IndexOf("(Instance)") >= 0) {
                        name = name.Replace("(Instance)", string.Empty);
                    }
                    while (name.IndexOf(" ") >= 0) {
                        name = name.Replace(" ", string.Empty);
                    }
                    if (name == materialName) {
                        mats[j].mainTexture = png;
                        isRight = true;
                    }
                }
            }
        }
    }
}
