/*
 * Unity component holding a UI Text and an effect tooltip.
 */
using System;
using DataModel;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Random = UnityEngine.Random;

public class EffectUpdater : MonoBehaviour
{
    /// <summary>
    /// Public, so assignable in the Unity Inspector.
    /// </summary>
    public Text Cooldown;
    EffectTooltip effectTooltip;
}
