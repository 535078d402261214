// Stand-in for the TextureScale helper (a texture resizer): resizes a texture in place, bilinear.
using UnityEngine;

public static class TextureScale
{
    public static void Bilinear(Texture2D tex, int newWidth, int newHeight)
    {
        Color[] src = tex.GetPixels();
        int width = tex.width;
        int height = tex.height;
        Color[] dst = new Color[newWidth * newHeight];

        // Corners map onto corners; each new pixel blends the four old pixels around its place.
        float ratioX = newWidth > 1 ? (width - 1f) / (newWidth - 1f) : 0f;
        float ratioY = newHeight > 1 ? (height - 1f) / (newHeight - 1f) : 0f;
        for (int y = 0; y < newHeight; y++)
        {
            float fy = y * ratioY;
            int y0 = (int)fy;
            int y1 = Mathf.Min(y0 + 1, height - 1);
            float ty = fy - y0;
            for (int x = 0; x < newWidth; x++)
            {
                float fx = x * ratioX;
                int x0 = (int)fx;
                int x1 = Mathf.Min(x0 + 1, width - 1);
                float tx = fx - x0;
                Color bottom = Color.Lerp(src[y0 * width + x0], src[y0 * width + x1], tx);
                Color top = Color.Lerp(src[y1 * width + x0], src[y1 * width + x1], tx);
                dst[y * newWidth + x] = Color.Lerp(bottom, top, ty);
            }
        }

        tex.Resize(newWidth, newHeight);
        tex.SetPixels(dst);
        tex.Apply();
    }
}
