using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Small gold popup filled by CampainMaster.ShowSmallGold.
/// </summary>
public class SmallGold : MonoBehaviour
{
    public Text title;
    public Text amount;
}
