using System.Collections.Generic;
using Unitycoding.UIWidgets;
using UnityEngine;

/// <summary>
/// Tutorial messages: each id is shown once per save (remembered in Save.tutorialSteps) as a
/// campaign notification, or in the tooltip outside the campaign, and none while the tutorial
/// option or the save's tutorial is off.
/// </summary>
public static class Tutorial
{
    private static readonly Dictionary<string, string> eventTexts = new Dictionary<string, string>
    {
        { "start", "Welcome, my lord! Click a building to use it, and open the #yellow=missions# to fight for gold and fame." },
        { "battle_start", "Place your units on the #yellow=deploy tiles#, then defeat every enemy." },
        { "battle_deployed", "Select a unit to see where it can go. Moves and attacks cost #yellow=points#. Press #yellow=Space# to end the turn." },
        { "unit_hurt", "Your unit was hurt. Wounded units are healed in the #yellow=Infirmary#." },
        { "unit_die", "#red=You lost a unit.# The dead do not come back." },
        { "show_window_MissionsWindow", "Pick a mission, choose your units and attack." },
        { "show_window_BuildWindow", "Build on an empty tile. Each building needs its #yellow=plan#." },
        { "show_window_RecrutWindow", "Recruit new units here. The building rests for a turn after each recruit." },
        { "show_window_HealWindow", "Heal your wounded units for gold." },
        { "show_window_TraderWindow", "Click your items to sell them, or the trader's items to buy them." },
        { "show_window_UpgradeWindow", "Spend your units' #yellow=skill points# on new skills." },
        { "show_window_RandomItemWindow", "Send a unit to the mine to dig for items." }
    };

    /// <summary>
    /// Shows the message tied to the event once, if the condition holds.
    /// </summary>
    public static void NoticeEvent(string eventId, bool condition = true)
    {
        string text;
        if (condition && eventTexts.TryGetValue(eventId, out text))
        {
            InfoChain(eventId, text, false, TutorialStep.Servant.Basic);
        }
    }

    public static void InfoChain(string id, string text, bool storyMessage, TutorialStep.Servant servant)
    {
        Save save = SaveManager.Instance.GetSave();
        TutorialStep step = new TutorialStep(id) { info = text, servant = servant, StoryMessage = storyMessage };
        if (save == null || !save.TutorialEnabled || PlayerPrefs.GetInt("tutorial", 1) != 1 || save.tutorialSteps.Contains(step))
        {
            return;
        }
        save.tutorialSteps.Add(step);
        // Outside the campaign (a battle) there is no notification panel: shown at once in the tooltip.
        if (!CampainMaster.HasInstance())
        {
            Info(text);
            return;
        }
        SaveManager.Instance.AddNotification(Notification.Type.JustText, storyMessage ? "News" : "Tutorial", text);
        // Shown at once in the campaign: callers such as SkipTurn add it after their own refresh.
        CampainMaster.Instance.ShowNotifications();
    }

    /// <summary>
    /// A one-off message, shown at once in the tooltip and not remembered.
    /// </summary>
    public static void Info(string text)
    {
        Debug.Log(text);
        Tooltip tooltip = UIUtility.Find<Tooltip>("Tooltip");
        if (tooltip != null)
        {
            tooltip.Show(text, null, 300f, true);
        }
    }
}
