/*
 * Camera component base that builds a material from its shader the first time _Material is read.
 * GenerateMaterial returns null when no shader is set or the shader is unsupported, so callers
 * must handle a null material. The material is hidden and never saved with the scene.
 */
using UnityEngine;

[ExecuteInEditMode]
[RequireComponent(typeof(Camera))]
public class PostEffectBase : MonoBehaviour {
    
    public Shader shader;
    private Material _material;
    public Material _Material
    {
        get
        {
            // While the result is null, every read tries to generate the material again, so
            // assigning a shader later still takes effect.
            if(_material == null)
            {
                _material = GenerateMaterial(shader);
            }
            return _material;
        }
    }

    protected Material GenerateMaterial(Shader shader)
    {
        if(shader == null)
        {
            return null;
        }
        if (!shader.isSupported)
        {
            return null;
        }
        Material material = new Material(shader);
        material.hideFlags = HideFlags.HideAndDontSave;
        if (material)
        {
            return material;
        }
        return null;
    }
}
