using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The notification panel: shows the newest notification until OK removes it. Small gold
/// notifications only pop up briefly and are removed at once.
/// </summary>
public class NotificationControl : MonoParser
{
    public Text title;
    public Text text;

    private Notification shown;

    public void Show(Notification notification)
    {
        if (notification.type == Notification.Type.GoldSmall)
        {
            CampainMaster.Instance.ShowSmallGold(notification.title, notification.text);
            CampainMaster.Instance.NotificationOK();
            return;
        }
        // Shown again on every refresh, so the same notification is not redrawn.
        if (notification == shown && gameObject.activeSelf)
        {
            return;
        }
        shown = notification;
        title.text = notification.title;
        text.text = Parse(notification.text);
        gameObject.SetActive(true);
    }

    public void Hide()
    {
        shown = null;
        gameObject.SetActive(false);
    }

    public void OK()
    {
        MusicMaster.Instance.PlaySet("click");
        CampainMaster.Instance.NotificationOK();
    }
}
