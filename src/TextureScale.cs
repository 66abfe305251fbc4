/*
 * Resizes a texture by bilinear sampling: it reads the old pixels, fills a new array row by row
 * from blends of them, then resizes the texture, sets the new pixels and applies them.
 */
using UnityEngine;

/// <summary>
/// Resizes a texture in place.
/// </summary>
public static class TextureScale
{
    /// <summary>
    /// Each new pixel blends the four source pixels around its place in the old texture.
    /// </summary>
    public static void Bilinear(Texture2D tex, int newWidth, int newHeight)
    {
        Color[] source = tex.GetPixels();
        int width = tex.width;
        int height = tex.height;
        Color[] result = new Color[newWidth * newHeight];
        // Maps the first and last new columns onto the first and last old ones. For example, going
        // from 4 wide to 7 wide gives 3/6 = 0.5, so x = 3 samples at 1.5, halfway between columns
        // 1 and 2. A single new column gets a ratio of 0 and reads column 0.
        float ratioX = newWidth > 1 ? (width - 1f) / (newWidth - 1) : 0;
        float ratioY = newHeight > 1 ? (height - 1f) / (newHeight - 1) : 0;

        for (int y = 0; y < newHeight; y++)
        {
            float sy = y * ratioY;
            int y0 = Mathf.FloorToInt(sy);
            // At the last row, sy lands on height - 1 and fy is 0, so the clamped neighbour
            // carries no weight.
            int y1 = Mathf.Min(y0 + 1, height - 1);
            float fy = sy - y0;
            for (int x = 0; x < newWidth; x++)
            {
                float sx = x * ratioX;
                int x0 = Mathf.FloorToInt(sx);
                int x1 = Mathf.Min(x0 + 1, width - 1);
                float fx = sx - x0;
                Color bottom = Color.Lerp(source[y0 * width + x0], source[y0 * width + x1], fx);
                Color top = Color.Lerp(source[y1 * width + x0], source[y1 * width + x1], fx);
                result[y * newWidth + x] = Color.Lerp(bottom, top, fy);
            }
        }

        tex.Resize(newWidth, newHeight);
        tex.SetPixels(result);
        tex.Apply();
    }
}
