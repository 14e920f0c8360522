using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The trader's offer: its gold price, its reword and the turns left. Accept pays and takes the
/// reword; Hide leaves the offer for later.
/// </summary>
public class DealControl : MonoParser
{
    public Text description;
    public Text cost;
    public Text turns;
    public Image reword;
    public TooltipParser rewordTooltip;
    public Button accept;

    public void Show()
    {
        MusicMaster.Instance.PlaySet("click");
        Deal deal = SaveManager.Instance.GetSave().deal;
        description.text = Parse(deal.description);
        cost.text = deal.amount.ToString();
        turns.text = deal.TTL.ToString();
        reword.sprite = deal.reword.GetSprite();
        rewordTooltip.tooltip = deal.reword.tooltip;
        accept.interactable = SaveManager.Instance.HasMoney(deal.amount);
        gameObject.SetActive(true);
    }

    public void Hide()
    {
        gameObject.SetActive(false);
    }

    public void Accept()
    {
        Deal deal = SaveManager.Instance.GetSave().deal;
        SaveManager.Instance.SubMoney(deal.amount);
        MusicMaster.Instance.PlaySet("coin");
        SaveManager.Instance.AssignReword(deal.reword);
        SaveManager.Instance.ResetDeal();
        Hide();
        CampainMaster.Instance.Refresh();
        CampainMaster.Instance.SafePostTurn();
    }
}
