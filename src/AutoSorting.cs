/*
 * Sets the SortingGroup order from the target's world position every frame, or only on the first
 * frame when OneTime is set.
 */
using UnityEngine;
using UnityEngine.Rendering;

/// <summary>
///     Provides automatic sortingOrder for specified SortingGroup
///     for simple isometric games.
/// </summary>
[RequireComponent(typeof(SortingGroup))]
public class AutoSorting : MonoBehaviour
{
    private static int multiply = 100;
    private SortingGroup sortingGroup;
    public Transform calculateTarget;
    public float add = 0;
    public bool OneTime = false;

    bool Setted = false;

    void Start()
    {
        sortingGroup = this.GetComponent<SortingGroup>();
        if(calculateTarget == null)
        {
            calculateTarget = this.transform;
        }
    }

    void Update()
    {
        if(OneTime && Setted)
        {
            return;
        }
        sortingGroup.sortingOrder = this.GetOrder();
        if(!Setted)
        {
            Setted = true;
        }
    }

    private int GetOrder()
    {
        // The order falls as x and z grow, with z weighted by sqrt(6)/2 ≈ 1.22; at x 1, z 2 and
        // add 0 it is (int)(-100 * 3.449) = -344.
        return (int)(-multiply * (calculateTarget.position.x + calculateTarget.position.z * Mathf.Sqrt(6) / 2) + add);
    }
}
