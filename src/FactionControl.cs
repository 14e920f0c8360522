using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Shows one faction of the factions window: its name and the kingdoms that joined it.
/// </summary>
public class FactionControl : MonoBehaviour
{
    public Faction.Type type;
    public Text factionName;
    public Text places;

    public void Init()
    {
        Save save = SaveManager.Instance.GetSave();
        factionName.text = (type == Faction.Type.Player ? save.PlayerFaction : save.EnemyFaction).Name;
        places.text = string.Join("\n", save.placeProgress.FindAll(x => x.faction == type && !x.PlayerCapital).ConvertAll(x => x.Name));
    }
}
