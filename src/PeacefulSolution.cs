/*
 * Runs a panel offering ways to end a battle without fighting: paying gold, spending a map,
 * magic_gem or posion item, or using a player unit that has SuggestionAbility. Init stores the
 * save and battle, works out each option's chance, enables the matching buttons and returns
 * whether any option is open; Show then opens or closes the panel. Each action spends its
 * resource, disables its button and rolls: a win closes the panel and calls WinNow, while a loss
 * shows failedInfo. GetString feeds the buttons' tooltips.
 */
using System;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Random = UnityEngine.Random;

public class PeacefulSolution : MonoBehaviour, ParserInterface
{
    
    public Button gold;
    public Button suggesstion;
    public Button posion;
    public Button magic;
    public Button redirect;
    public Text goldText;
    /// <summary>
    /// Price of the gold option: the mission's team cost, or 1000 when there is no mission.
    /// </summary>
    public int goldAmount;
    /// <summary>
    /// The ...Chance fields hold base chances after clamping; the True... fields multiply them by 0
    /// or 1 depending on whether the option is available.
    /// </summary>
    public int SugesstionChance = 0;
    public int PosionChance = 0;
    public int MagicChance = 0;
    public int RedirectChance = 0;
    public int TrueSugesstionChance = 0;
    public int TruePosionChance = 0;
    public int TrueMagicChance = 0;
    public int TrueRedirectChance = 0;
    public int TrueGoldChance = 0;
    public int GoldChance = 100;
    public Save save;
    public Battle battle;
    public GameObject failedInfo;
    private const int SUGGESTION_CHANCE = 80;
    private const int MAGIC_CHANCE = 80;
    private const int POSION_CHANCE = 80;
    private const int REDIRECT_CHANCE = 80;

    public bool Init(Save save, Battle battle, bool ShowOnInit = false)
    {
        this.save = save;
        this.battle = battle;
        if (battle.Mission != null)
        {
            goldAmount = battle.Mission.GetTeamCost(save);
        }
        else
        {
            goldAmount = 1000;
        }

        goldText.text = goldAmount.ToString();
        // Each base chance divides a constant 80 by the enemy count before clamping. Example with
        // 4 enemies: suggestion 20 is clamped to 15, poison is 40, magic is 60, and redirect is 40
        // raised to 50.
        SugesstionChance = Mathf.Clamp(SUGGESTION_CHANCE / battle.EnemyParty.units.Count, 1, 15);
        PosionChance = Mathf.Clamp((POSION_CHANCE / battle.EnemyParty.units.Count) * 2, 30, 100);
        MagicChance = Mathf.Clamp((MAGIC_CHANCE/ battle.EnemyParty.units.Count) * 3, 40, 100);
        RedirectChance = Mathf.Clamp((REDIRECT_CHANCE / battle.EnemyParty.units.Count)*2 , 50, 100);

        // The availability helpers return 1 or 0, so each True chance is either its base chance or
        // zero.
        TrueSugesstionChance = GetSugesstionChance(save, battle) * SugesstionChance ;
        //GetPosionChance
        TruePosionChance = GetPosionChance(save, battle) * PosionChance;
        //GetMagicChance
        TrueMagicChance = GetMagicChance(save, battle) * MagicChance;
        //GetRedirectChance
        TrueRedirectChance = GetRedirectChance(save, battle) * RedirectChance;
        if (TrueSugesstionChance > 0)
        {
            suggesstion.interactable = true;
        }

        if (TruePosionChance > 0)
        {
            posion.interactable = true;
        }

        if (TrueMagicChance > 0)
        {
            magic.interactable = true;
        }

        if (TrueRedirectChance > 0)
        {
            redirect.interactable = true;
        }

        // Gold is offered only if the player can afford it, and then with chance 100.
        if (SaveManager.Instance.HasMoney(goldAmount))
        {
            gold.interactable = true;
            TrueGoldChance = 100;
        }

        // GoldChance is the figure shown in tooltips and stays at 100.
        GoldChance = 100;
        
        
        // Each button's TooltipParser reads its text through GetString on this object.
        gold.GetComponent<TooltipParser>().data = this;
        magic.GetComponent<TooltipParser>().data = this;
        posion.GetComponent<TooltipParser>().data = this;
        redirect.GetComponent<TooltipParser>().data = this;
        suggesstion.GetComponent<TooltipParser>().data = this;
        
        
        if (TrueGoldChance > 0 ||
            TrueSugesstionChance > 0
            || TruePosionChance > 0
            || TrueMagicChance > 0
            || TrueRedirectChance > 0)
        {
            Debug.Log("can show");
            return true;
        }

        return false;
    }

    public void Show()
    {
        // Repeats Init's availability test, so Init must have run first.
        if (TrueGoldChance > 0 ||
            TrueSugesstionChance > 0
            || TruePosionChance > 0
            || TrueMagicChance > 0
            || TrueRedirectChance > 0)
        {
            gameObject.SetActive(true);
        }
        else
        {
            Close();
        }
    }

    private int GetRedirectChance(Save save, Battle battle)
    {
        ItemJar jar = save.items.Find(x => x.id == "map");
        if (jar != null && jar.amount > 0)
        {
            return 1;
        }

        return 0;
    }

    public void Redirect()
    {
        save.SubItem("map", 1);
        redirect.interactable = false;
        if (CheckWin(TrueRedirectChance))
        {
            Win();
        }
        else
        {
            Fail();
        }
    }

    private int GetMagicChance(Save save, Battle battle)
    {
        ItemJar jar = save.items.Find(x => x.id == "magic_gem");
        if (jar != null && jar.amount > 0)
        {
            return 1;
        }

        return 0;
    }
    public void Magic()
    {
        save.SubItem("magic_gem", 1);
        magic.interactable = false;
        if (CheckWin(TrueMagicChance))
        {
            Win();
        }
        else
        {
            Fail();
        }
    }

    private int GetPosionChance(Save save, Battle battle)
    {
        ItemJar jar = save.items.Find(x => x.id == "posion");
        if (jar != null && jar.amount > 0)
        {
            return 1;
        }

        return 0;
    }
    public void Posion()
    {
        save.SubItem("posion", 1);
        posion.interactable = false;
        if (CheckWin(TruePosionChance))
        {
            Win();
        }
        else
        {
            Fail();
        }
    }

    private int GetSugesstionChance(Save save, Battle battle)
    {
       Unit unit = battle.PlayerParty.units.Find(x => x.UnitPrefab.HasSkill("SuggestionAbility"));
       if (unit != null)
       {
           return 1;
       }

       return 0;
    }
    public void Sugesstion()
    {
        // Spends the suggestion by zeroing the points of the first player unit with
        // SuggestionAbility, the same unit that GetSugesstionChance looks for.
        battle.PlayerParty.units.Find(x => x.UnitPrefab.HasSkill("SuggestionAbility")).UnitState.points = 0;
        suggesstion.interactable = false;
        if (CheckWin(TrueSugesstionChance))
        {
            Win();
        }
        else
        {
            Fail();
        }
    }

    private bool CheckWin(int chance)
    {
        // Reseeds Unity's random generator from the elapsed time in milliseconds on every roll.
        Random.InitState((int) (Time.time * 1000)); 
        var roll = Random.Range(0, 100);
        Debug.Log(roll, gameObject);
        Debug.Log(chance, gameObject);
        // The roll is 0 to 99 inclusive and wins when it is not above the chance, so a chance of
        // 100 always wins; once paid, the gold option therefore always succeeds.
        if (roll <= chance)
        {
            return true;
        }

        return false;
    }
    public void Gold()
    {
        SaveManager.Instance.SubMoney(goldAmount);
        gold.interactable = false;
        if (CheckWin(TrueGoldChance))
        {
            Win();
        }
        else
        {
            Fail();
        }
    }

    public void Fight()
    {
        Close();
    }
    public void Close()
    {
        gameObject.SetActive(false);
        GameMaster.getInstance().HidePeacefulButton();
        GameMaster.getInstance().HideTooltip();
    }

    public void Win()
    {
        Close();
        GameMaster.getInstance().WinNow();
    }

    public void Fail()
    {
        // failedInfo is activated before Close hides this panel.
        failedInfo.SetActive(true);
        Close();
    }

    /// <summary>
    /// Tooltips get the clamped base chances, not the True values; unknown keys give {n/a}.
    /// </summary>
    public string GetString(string key)
    {
        switch (key)
        {
            case "goldAmount":
                return goldAmount.ToString();
            case "gold_c":
                return GoldChance.ToString();
            case "magic":
                return MagicChance.ToString();
            case "suggesstion":
                return SugesstionChance.ToString();
            case "redirect":
                return RedirectChance.ToString();
            case "posion":
                return PosionChance.ToString();
            default:
                return "{n/a}";
        }

    }
}
