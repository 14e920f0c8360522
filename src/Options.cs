/*
 * Drives the settings menu: volume sliders stored in PlayerPrefs and mapped to decibel levels on
 * an AudioMixer, a fullscreen toggle, a resolution dropdown and a tutorial toggle. Start fills the
 * dropdown from Screen.resolutions, then LoadOptions restores saved choices and sets loaded. After
 * that, SetRes applies the chosen mode and saves it. The slider handlers store each new value and
 * recompute the mixer levels, and Awake publishes the instance through Instance.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Audio;
using UnityEngine.UI;

public class Options : MonoBehaviour
{
    private void Awake()
    {
        Instance = this;
    }

    public static Options Instance { get; private set; }

    public Toggle fullscreen;
    public Toggle tutorial;
    public Dropdown resolutions;
    /// <summary>
    /// Runs parallel to the dropdown options: the option at index i describes resolutionsValues[i].
    /// </summary>
    private List<Resolution> resolutionsValues;
    /// <summary>
    /// Stays false until LoadOptions finishes, so SetRes ignores any call made while Start is still
    /// filling the controls.
    /// </summary>
    private bool loaded;
    public AudioMixer mixer;
    public Slider master;
    public Slider music;
    public Slider audio;
    public void Refresh()
    {
        RefreshVolume();
        RefreshVolumeSliders();
    }

    private void RefreshVolumeSliders()
    {
        if (master != null && music != null && audio != null)
        {
            // Slider values are on a 0 to 100 scale and default to 100 when nothing is saved.
            master.value = PlayerPrefs.GetFloat("master_volume", 100);
            music.value = PlayerPrefs.GetFloat("music_volume", 100);
            audio.value = PlayerPrefs.GetFloat("sounds_volume", 100);
            master.GetComponentInChildren<Text>().text = master.value.ToString();
            music.GetComponentInChildren<Text>().text = music.value.ToString();
            audio.GetComponentInChildren<Text>().text = audio.value.ToString();
        }
    }

    private void RefreshVolume()
    {
        // Maps 0 to 100 onto -20 to 0 dB, and any result at or below -19 dB, meaning slider values
        // near 5 or below, becomes -80. Example: 50 gives -10 dB, while 0 gives -20 and so becomes
        // -80.
        var lerpszM = Mathf.Lerp(-20, 0, PlayerPrefs.GetFloat("master_volume", 100) / 100);
        mixer.SetFloat("Master", lerpszM <= -19 ? -80 : lerpszM);
        var lerpszMus = Mathf.Lerp(-20, 0, PlayerPrefs.GetFloat("music_volume", 100) / 100);
        mixer.SetFloat("Music", lerpszMus <= -19 ? -80 : lerpszMus);
        var lerpszS = Mathf.Lerp(-20, 0, PlayerPrefs.GetFloat("sounds_volume", 100) / 100);
        mixer.SetFloat("Sounds", lerpszS <= -19 ? -80 : lerpszS);
        RefreshVolumeSliders();
    }

    public void SetMasterVolume()
    {
        PlayerPrefs.SetFloat("master_volume", master.value);
        RefreshVolume();
    }

    public void SetMusicVolume()
    {
        PlayerPrefs.SetFloat("music_volume", music.value);
        RefreshVolume();
    }

    public void SetSoundsVolume()
    {
        PlayerPrefs.SetFloat("sounds_volume", audio.value);
        RefreshVolume();
    }


    void Start()
    {
        Refresh();
        resolutionsValues = new List<Resolution>();
        var current = GetResName(Screen.currentResolution);
        fullscreen.isOn = Screen.fullScreen;
        tutorial.isOn = PlayerPrefs.GetInt("tutorial", 1) == 1;
        resolutions.ClearOptions();
        var resolutionsOptions = new List<Dropdown.OptionData>();
        int currentid = -1;
        foreach (var resolution in Screen.resolutions)
        {
            resolutionsValues.Add(resolution);
            resolutionsOptions.Add(new Dropdown.OptionData {text = GetResName(resolution)});
            // Entries match the current resolution by their full text, not by width and height
            // alone, and the last match wins.
            if (GetResName(resolution) == current)
            {
                currentid = resolutionsOptions.Count - 1;
            }
        }

        // If the current resolution is not among the listed ones, it is appended so the dropdown
        // can still show it.
        if (currentid == -1)
        {
            resolutionsValues.Add(Screen.currentResolution);
            resolutionsOptions.Add(new Dropdown.OptionData { text = current });
            currentid = resolutionsOptions.Count - 1;
        }

        resolutions.AddOptions(resolutionsOptions);
        resolutions.value = currentid;
        LoadOptions();
    }

    private void SaveOotions()
    {
        PlayerPrefs.SetInt("fullscreen", fullscreen.isOn ? 1 : 0);
        Debug.Log(resolutionsValues[resolutions.value]);
        PlayerPrefs.SetInt("resolution_width", resolutionsValues[resolutions.value].width);
        PlayerPrefs.SetInt("resolution_height", resolutionsValues[resolutions.value].height);
    }

    private void LoadOptions()
    {
        if (PlayerPrefs.HasKey("fullscreen"))
        {
            fullscreen.isOn = PlayerPrefs.GetInt("fullscreen", 1) != 0;
        }

        // The saved size is matched by width and height only, taking the first matching entry;
        // with no match, the dropdown keeps the current resolution.
        if (PlayerPrefs.HasKey("resolution_width") && PlayerPrefs.HasKey("resolution_height"))
        {
            int id = -1;
            int selectedID = -1;
            foreach (var resolution in resolutionsValues)
            {
                id++;
                if (resolution.width == PlayerPrefs.GetInt("resolution_width") &&
                    resolution.height == PlayerPrefs.GetInt("resolution_height"))
                {
                    selectedID = id;
                    Debug.Log(resolution);
                    break;
                }
            }

            if (selectedID > -1)
            {
                resolutions.value = selectedID;
            }
        }

        loaded = true;
        SetRes();
    }

    private static string GetResName(Resolution res)
    {
        return res.ToString();
    }

    public void SetRes()
    {
        // Applies the dropdown's resolution with the toggle's fullscreen state, then saves both.
        if (loaded && resolutionsValues.Count > 0 && resolutions.value > -1)
        {
            Debug.Log(resolutionsValues[resolutions.value]);
            Screen.SetResolution(resolutionsValues[resolutions.value].width, resolutionsValues[resolutions.value].height,
                fullscreen.isOn);
            SaveOotions();
        }
    }

    public void SetTutorial()
    {
        // Stored as 1 or 0; Start treats a missing key as on.
        PlayerPrefs.SetInt("tutorial", tutorial.isOn ? 1 : 0);
    }
}
