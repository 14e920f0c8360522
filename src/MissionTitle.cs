/// <summary>
/// Title, description and battle type a generated mission starts from.
/// </summary>
public class MissionTitle
{
    public string title;
    public string description;
    public BattleRunner.BATTLE_TYPE Battle;

    public MissionTitle(string title, string description, BattleRunner.BATTLE_TYPE battle)
    {
        this.title = title;
        this.description = description;
        Battle = battle;
    }
}
