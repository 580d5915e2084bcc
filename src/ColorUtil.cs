/*
 * Packs r, g, b into one int with red highest: rgb(1, 2, 3) = 65536 + 512 + 3 = 66051.
 */
using UnityEngine;

public static class ColorUtil
{
    public static int rgb(int r, int g, int b)
    {
        return 65536 * r + 256 * g + b;
    }
}
