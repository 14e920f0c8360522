/*
 * Drives unit selection highlighting and spawns effect prefabs through one scene-wide instance
 * that registers itself in Start. Selection uses the "Selected" bool on each Unit-tagged object's
 * mesh Animator.
 */
using UnityEngine;

public class UnitAnimator : MonoBehaviour
{

    public GameObject smoke;
    public GameObject heal;
    static UnitAnimator instance;

    private void Start()
    {
        instance = this;
    }

    /// <summary>
    /// Clears "Selected" on every other unit, then flips this unit's flag. Clicking an already
    /// selected unit deselects it and returns false, and clicking an unselected one returns true.
    /// </summary>
    public bool SelectUnit(UnitControl _unit)
    {

        Animator animator = _unit.gameObject.GetComponent<UnitControl>().Mesh.GetComponent<Animator>();


        foreach (GameObject eachunit in GameObject.FindGameObjectsWithTag("Unit"))
        {
            if (eachunit != _unit.gameObject)
            {
                eachunit.GetComponent<UnitControl>().Mesh.GetComponent<Animator>().SetBool("Selected", false);
            }
        }

        bool selected = !animator.GetBool("Selected");

        animator.SetBool("Selected", selected);
        return selected;
    }

    public void Deselect()
    {
        foreach (GameObject eachunit in GameObject.FindGameObjectsWithTag("Unit"))
        {
            eachunit.GetComponent<UnitControl>().Mesh.GetComponent<Animator>().SetBool("Selected", false);
            
        }
    }

    public void MakeSmoke(UnitControl unit)
    {
        MakeEffect(unit, "smoke");
    }
    /// <summary>
    /// Any other name, such as "fire", falls back to the smoke prefab. The clone is placed at the
    /// unit's position.
    /// </summary>
    public void MakeEffect(UnitControl unit, string effectName)
    {
        GameObject effect;

        switch (effectName)
        {
            case "smoke":
                effect = smoke;
                break;
            case "heal":
                effect = heal;
                break;
            default:
                effect = smoke;
                break;
        }

        GameObject instance = GameObject.Instantiate(effect);
        instance.transform.position = unit.transform.position;
    }

    /// <summary>
    /// Returns null until Start has run.
    /// </summary>
    public static UnitAnimator GetInstance()
    {
        return instance;
    }

    internal void RunAbilityAnimation(UnitControl unit, Ability ability)
    {
        // Plays the "ThrowSupply" state on layer 0 of the unit's character Animator.
        unit.character.Animator.Play("ThrowSupply", 0);
    }
}
