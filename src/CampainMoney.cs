/*
 * Shows the current save's gold amount in a text field when asked to update.
 */
using UnityEngine;
using UnityEngine.UI;

public class CampainMoney : MonoBehaviour, IUpdateMoney
{
    public Text money;

    public void UpdateMoney()
    {
        money.text = SaveManager.Instance.GetSave().Gold.ToString();
    }
}
