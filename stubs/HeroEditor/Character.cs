// Stand-in for the hero editor package's Character component: its animator, armour renderers and weapon type.
using System.Collections.Generic;
using HeroEditor.Common.Enums;
using UnityEngine;

namespace Assets.HeroEditor.Common.CharacterScripts
{
    public class Character : MonoBehaviour
    {
        public Animator Animator;
        public List<SpriteRenderer> ArmorRenderers = new List<SpriteRenderer>();
        public SpriteRenderer HelmetRenderer;
        public WeaponType WeaponType;
    }
}
