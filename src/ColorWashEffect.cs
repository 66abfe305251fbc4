/*
 * Post-processes each rendered frame, in edit mode and the Scene view as well as play mode, by
 * blitting it through a material built on the Hidden/ColorWashFX shader.
 */
using UnityEngine;

[ExecuteInEditMode]
[ImageEffectAllowedInSceneView]
public class ColorWashEffect : MonoBehaviour
{
    protected Material colorWashMat;

    [Range(0, 1)]
    public float Saturation = 1;

    public Color ColorWash = new Color(1f, 1f, 1f, 0);

    void OnEnable()
    {
        colorWashMat = new Material(Shader.Find("Hidden/ColorWashFX"));
    }

    void OnDisable()
    {
        // Edit mode needs DestroyImmediate, since a deferred Destroy is for play mode.
        if (Application.isPlaying)
            Destroy(colorWashMat);
        else
            DestroyImmediate(colorWashMat);
    }

    void OnRenderImage(RenderTexture src, RenderTexture dest)
    {
        colorWashMat.SetFloat("_Saturation", Saturation);
        colorWashMat.SetColor("_Color", ColorWash);

        Graphics.Blit(src, dest, colorWashMat, 0);
    }
}
