/*
 * Holds the map dimensions, ten by ten, as compile-time constants.
 */
using UnityEngine;

public static class Config
{
    public const int mapX = 10;
    public const int mapY = 10;
}
