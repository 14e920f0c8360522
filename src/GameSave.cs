using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// One entry of the main menu's save list, with Load and Delete buttons.
/// </summary>
public class GameSave : MonoBehaviour
{
    public SaveData save;
    public ISaveLoader saveloader;
    public Text saveName;

    public void Init()
    {
        gameObject.name = save.saveName;
        saveName.text = save.name;
        gameObject.SetActive(true);
    }

    public void Load()
    {
        saveloader.LoadGame(save);
    }

    public void Delete()
    {
        saveloader.Delete(save);
    }
}
