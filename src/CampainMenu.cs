/*
 * Runs the main menu. On start it loads an index of saves from a JSON file in the persistent data
 * path and builds one entry for each save, newest first. A new game gets the next id from the
 * index, and the index is written back to disk before the intro scene loads. Loading a save resets
 * the save manager and opens the campaign scene. Deleting goes through a confirm popup that holds
 * the chosen save until it is confirmed or closed.
 */
using System.Collections.Generic;
using System.IO;
using Unitycoding.UIWidgets;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

[System.Serializable]
public class SaveData
{
    public string name;
    public string saveName;
    public int id;
    public System.DateTime dateTime;

    public SaveData(string name, string saveName, int id)
    {
        this.name = name;
        this.saveName = saveName;
        this.id = id;
        dateTime = System.DateTime.Now;
    }
}

[System.Serializable]
public class SaveDataList
{
    public List<SaveData> saves;
    /// <summary>
    /// Last id handed out; GetNewSaveData increments it first, so the first new game gets id 2.
    /// </summary>
    public int last_save_id = 1;

    public SaveDataList()
    {
        saves = new List<SaveData>();
    }
}

public class CampainMenu : MonoBehaviour, ISaveLoader
{
    public GameObject SaveList;
    public GameObject SavePrefab;
    SaveDataList dataList;
    public InputField newGameSaveName;
    public GameObject newGameObject;
    public GameObject loading;
    public GameObject saves;
    public GameObject credits;
    public GameObject sureSelete;
    SaveData saveToDelete;
    public GameObject menu;

    // Start is called before the first frame update
    void Start()
    {
        MusicMaster.Instance.Play("MainMenu");
        dataList = new SaveDataList();
        LoadDataList();
    }

    private void MakeSaves()
    {

        for (int i = 0; i < SaveList.transform.childCount; i++)
        {
            Destroy(SaveList.transform.GetChild(i).gameObject);
        }
        // Sorts descending by id, so newer saves are listed first: ids 2, 5, 3 become 5, 3, 2.
        dataList.saves.Sort(delegate (SaveData x, SaveData y)
        {
            return y.id - x.id;
        });
        foreach (SaveData save in dataList.saves)
        {
            GameSave gameSave = Instantiate(SavePrefab, SaveList.transform).GetComponent<GameSave>();
            gameSave.save = save;
            gameSave.saveloader = this;
            gameSave.Init();
        }
    }

    async void LoadDataList()
    {
        string path = GetSavePath();
        // A missing index is first written out as an empty list so the open below finds the file.
        if (!File.Exists(path)) {
            SaveDataList();
        }
        using (StreamReader r = File.OpenText(path))
        {
            // The menu is shown only after this await completes, through SaveLoaded below.
            dataList = JsonUtility.FromJson<SaveDataList>(await r.ReadToEndAsync());
            MakeSaves();
        }
        SaveLoaded();
    }

    private void SaveLoaded()
    {
        menu.SetActive(true);
    }

    private static string GetSavePath()
    {
        return Path.Combine(Application.persistentDataPath, "saves.json");
    }

    public void Back()
    {
        saves.SetActive(false);
    }

    public void ShowSaves()
    {
        saves.SetActive(true);
    }

    public void NewGame()
    {
        NewGame(newGameSaveName.text);
    }

    public void NewGame(string name)
    {
        SaveManager.ResetInstance();
        SaveData save = GetNewSaveData(name);
        SaveManager.Instance.NewGame(save);
        ShowLoading();
        SceneManager.LoadScene("Intro");
    }

    public void HideTooltip()
    {

        Tooltip tooltip = UIUtility.Find<Tooltip>("Tooltip");
        // Any exception from closing the tooltip is swallowed so loading still goes on.
        try
        {
            if(tooltip != null)
            {
                tooltip.Close();
            }
        } catch(System.Exception)
        {

        }
    }

    private void ShowLoading()
    {
        HideTooltip();
        loading.SetActive(true);
    }

    private SaveData GetNewSaveData(string name)
    {
        // With last_save_id 4 this gives id 5, the file name "game-5" and, for an empty name,
        // "Game #5".
        int id = ++dataList.last_save_id;
        string saveName = "game-" + id;
        if(name.Length == 0)
        {
            name = "Game #" + id;
        }
        SaveData save = new SaveData(name, saveName, id);
        dataList.saves.Add(save);
        // The index is written right away, before any scene change.
        SaveDataList();
        return save;
    }

    private void SaveDataList()
    {
        string path = GetSavePath();
        string json = JsonUtility.ToJson(dataList);
        // CreateText overwrites the whole file with the current list.
        using (StreamWriter w = File.CreateText(path))
        {
            w.Write(json);
        }
    }

    public void LoadGame(SaveData save)
    {
        SaveManager.ResetInstance();
        SaveManager.Instance.LoadGame(save);
        ShowLoading();
        SceneManager.LoadScene("Campain");
    }

    public void Delete(SaveData save)
    {
        sureSelete.SetActive(true);
        // Held until SureDelete or CloseSureDelete runs; CloseSureDelete clears it.
        this.saveToDelete = save;
    }

    public void CloseSureDelete()
    {
        sureSelete.SetActive(false);
        saveToDelete = null;
    }

    public void SureDelete()
    {
        if(saveToDelete != null)
        {
            // Only the entry leaves the index; the file is then rewritten and the list rebuilt to
            // match.
            dataList.saves.Remove(saveToDelete);
            SaveDataList();
            MakeSaves();
        }
        CloseSureDelete();
    }

    public void ShowNewGamePopup()
    {
        this.newGameSaveName.text = "New game #" + dataList.last_save_id;
        newGameObject.SetActive(true);
    }

    public void HideNewGamePopup()
    {
        newGameObject.SetActive(false);
    }
}
