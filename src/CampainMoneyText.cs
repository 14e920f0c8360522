/*
 * Displays a money amount as text, coloured by whether the saved balance covers that amount.
 */
using UnityEngine;
using UnityEngine.UI;

public class CampainMoneyText : MonoBehaviour
{
    public int amount;
    public Color avaliableColor = Color.green;
    public Color unavaliableColor = Color.red;

    Text text;

    void Start()
    {
        text = GetComponent<Text>();
    }
    void Update()
    {
        text.text = amount.ToString();
        // Rechecked every frame, so the colour follows balance changes as they happen.
        if (SaveManager.Instance.HasMoney(amount))
        {
            text.color = avaliableColor;
        }
        else
        {
            text.color = unavaliableColor;
        }
    }
}
