/*
 * Builds the main menu scene in code through Kit: a camera, a Database object filled from the JSON
 * file, and a canvas whose CampainMenu gets each of its panels as a field. Panels other than the
 * options window are created inactive, and buttons reach CampainMenu through lambdas. The save
 * entry is a prefab whose buttons use Wire, so clones keep their wiring. Build is meant to run as
 * the builder handed to Kit.Build, which wakes the inactive roots only after every field here is
 * set.
 */
using UnityEngine;
using UnityEngine.UI;

/// <summary>The MainMenu scene: save list, new game, delete confirmation, options and the console.</summary>
public static class MenuScene
{
    public static void Build()
    {
        Kit.Camera();
        Kit.LoadDatabase(Kit.Add<Database>(Kit.Obj("Database")));
        GameObject canvas = Kit.Canvas();
        Kit.Text("Title", canvas, "Main menu");
        // CampainMenu sits on the canvas itself, so its Awake runs only when Kit.Build activates
        // the canvas root.
        CampainMenu m = Kit.Add<CampainMenu>(canvas);

        // Child panels created with active false stay hidden until a button or CampainMenu shows
        // them.
        m.menu = Kit.Obj("Menu", canvas, false);
        Kit.Button("NewGame", m.menu, () => m.ShowNewGamePopup(), "New game");
        Kit.Button("LoadGame", m.menu, () => m.ShowSaves(), "Load game");

        m.newGameObject = Kit.Obj("NewGame", canvas, false);
        m.newGameSaveName = Kit.Input("Name", m.newGameObject);
        Kit.Button("Start", m.newGameObject, () => m.NewGame(), "Start");
        Kit.Button("Cancel", m.newGameObject, () => m.HideNewGamePopup(), "Cancel");

        m.saves = Kit.Obj("Saves", canvas, false);
        m.SaveList = Kit.Obj("List", m.saves);
        Kit.Button("Back", m.saves, () => m.Back(), "Back");

        // A save entry of the list: its name and Load / Delete buttons.
        m.SavePrefab = Kit.Prefab("Save");
        GameSave save = Kit.Add<GameSave>(m.SavePrefab);
        save.saveName = Kit.Text("Name", m.SavePrefab);
        // The Wire overload is used instead of a lambda because AddListener listeners are not
        // copied by Instantiate. Instantiate remaps references inside the copied hierarchy, so
        // each clone's Wire targets its own GameSave.
        Kit.Button("Load", m.SavePrefab, save, "Load", "Load");
        Kit.Button("Delete", m.SavePrefab, save, "Delete", "Delete");

        m.sureSelete = Kit.Obj("SureDelete", canvas, false);
        Kit.Text("Question", m.sureSelete, "Delete this save?");
        Kit.Button("Yes", m.sureSelete, () => m.SureDelete(), "Yes");
        Kit.Button("No", m.sureSelete, () => m.CloseSureDelete(), "No");

        m.loading = Kit.Obj("Loading", canvas, false);
        Kit.Text("Text", m.loading, "Loading...");

        m.credits = Kit.Obj("Credits", canvas, false);
        Kit.Text("Text", m.credits, "Credits");
        Kit.Button("Back", m.credits, () => m.credits.SetActive(false), "Back");
        // The lambdas read m.credits when clicked, so the order of these two lines only sets where
        // the button falls among the menu's children.
        Kit.Button("Credits", m.menu, () => m.credits.SetActive(true), "Credits");

        GameObject options = OptionsWindow(canvas);
        Kit.Button("Options", m.menu, () => options.SetActive(true), "Options");

        Console console = MakeConsole(canvas);
        Kit.Button("Console", m.menu, () => console.Toggle(), "Console");
    }

    /// <summary>The options window: volumes 0..100, resolution, fullscreen, tutorial. Open while the scene starts, so that its Options and the scene apply the stored options, then closed.</summary>
    public static GameObject OptionsWindow(GameObject parent)
    {
        GameObject w = Kit.Obj("Options", parent);
        Kit.Add<CloseAfterStart>(w);
        Options o = Kit.Add<Options>(w);
        o.mixer = Kit.Mixer;
        // The value v is dropped because the setters take no arguments.
        o.master = Kit.Slider("Master", w, 100, v => o.SetMasterVolume());
        o.music = Kit.Slider("Music", w, 100, v => o.SetMusicVolume());
        o.audio = Kit.Slider("Sounds", w, 100, v => o.SetSoundsVolume());
        o.resolutions = Kit.Dropdown("Resolution", w, v => o.SetRes());
        // Both the resolution dropdown and the fullscreen toggle call SetRes, so a change to
        // either goes through the same call.
        o.fullscreen = Kit.Toggle("Fullscreen", w, v => o.SetRes());
        o.tutorial = Kit.Toggle("Tutorial", w, v => o.SetTutorial());
        Kit.Button("Close", w, () => w.SetActive(false), "Close");
        return w;
    }

    /// <summary>The cheat console (inactive until toggled): a scrolled list of printed lines and the command field.</summary>
    public static Console MakeConsole(GameObject parent)
    {
        GameObject go = Kit.Obj("Console", parent, false);
        Console c = Kit.Add<Console>(go);
        c.scrollView = Kit.Child<ScrollRect>("Scroll", go);
        c.Content = Kit.Obj("Content", c.scrollView.gameObject);
        // The line template lives under the inactive Prefabs holder, so it never shows inside the
        // console itself.
        c.CommandText = Kit.Prefab("Line");
        Kit.Add<Text>(c.CommandText);
        // The typed string is dropped; Command takes no arguments. Shell's type command fires
        // onEndEdit and so reaches it.
        c.input = Kit.Input("Input", go, v => c.Command());
        return c;
    }
}
