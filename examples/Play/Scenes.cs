using System;
using UnityEngine;

/// <summary>Registers a builder for every scene the scripts load by name.</summary>
public static class Scenes
{
    public static void Register()
    {
        Add("MainMenu", MenuScene.Build);
        Add("Intro", () => Empty("Intro"));
        Add("Campain", CampainScene.Build);
        Add("Combat", CombatScene.Build);
        Add("QuickBattle", () => Empty("QuickBattle"));
        Add("Gameover", () => Empty("Gameover"));
    }

    static void Add(string name, Action build) => Host.RegisterScene(name, () => Kit.Build(build));

    /// <summary>What every scene holds: the main camera, and a title so show tells which scene it is.</summary>
    public static GameObject Empty(string title)
    {
        Kit.Camera();
        GameObject canvas = Kit.Canvas();
        Kit.Text("Title", canvas, title);
        return canvas;
    }
}
