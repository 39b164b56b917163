// Replacement for the TextureScale helper the game's scripts call: on the plain Texture2D (no pixels) it only sets the new size.
using UnityEngine;

public static class TextureScale
{
    // Texture keeps its size setters protected, so they are reached by reflection.
    public static void Bilinear(Texture2D tex, int newWidth, int newHeight)
    {
        typeof(Texture).GetProperty("width").SetValue(tex, newWidth);
        typeof(Texture).GetProperty("height").SetValue(tex, newHeight);
    }
}
