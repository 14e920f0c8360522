/*
 * Each frame, shows the button at full opacity when it is interactable and at 0.3 otherwise.
 */
using UnityEngine;
using UnityEngine.UI;

public class CanvasButton : MonoBehaviour
{
    CanvasGroup CanvasGroup;
    Button button;

    void Start()
    {
        CanvasGroup = GetComponent<CanvasGroup>();
        button = GetComponent<Button>();
    }

    void Update()
    {
        CanvasGroup.alpha = button.interactable ? 1f : 0.3f;
    }
}
