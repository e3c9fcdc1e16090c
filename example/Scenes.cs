// The engine's part: builds each scene in code, with the objects that the scripts look up or have set
// in their public fields, and delivers clicks, contacts and animation events as the engine would.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Object = UnityEngine.Object;

/// <summary>
/// Program and the tests both register Build as the scene builder and drive the built scripts
/// through Find, Click and Touch.
/// </summary>
public static class Scenes
{
    /// <summary>Names of the objects that the scripts open and close.</summary>
    public static readonly HashSet<string> Toggled = new HashSet<string>();

    /// <summary>
    /// Called by SceneManager.LoadScene after the previous scene's objects are cleared; Toggled is
    /// never cleared, so it collects names from every scene built in this process.
    /// </summary>
    public static void Build(string scene)
    {
        switch (scene)
        {
            case "MainMenu": MainMenu(); break;
            case "Gameplay": Gameplay(); break;
            // The two loader scenes hold only their script and a hidden Loading object at the
            // root.
            case "LoadCutscene": new GameObject("LoadCutscene").AddComponent<LoadCutscene>().Loading = Closed("Loading", null); break;
            case "LoadMainMenu": new GameObject("LoadMainMenu").AddComponent<LoadMainMenu>().Loading = Closed("Loading", null); break;
            default: throw new ArgumentException("no scene " + scene);
        }
    }

    static void MainMenu()
    {
        // Every public field is filled here before any frame runs, since Start is only called from
        // Engine.Frame.
        var m = new GameObject("MainMenuScript").AddComponent<MainMenuScript>();
        var menu = m.gameObject;
        m.ES = new GameObject("EventSystem").AddComponent<EventSystem>();
        m.Cursor = Sound("Cursor", menu);
        m.Select = Sound("Select", menu);
        // The tests expect all three of these to turn non-interactable while any character
        // dialogue is open.
        m.Button = new[] { Btn(menu, m, "SelectedAlizeh"), Btn(menu, m, "SelectedCalida"), Btn(menu, m, "SelectedKenward") };
        m.Alizeh = Closed("Alizeh", menu);
        m.AlizehText = Child("AlizehText", m.Alizeh).AddComponent<Text>();
        // Each button is named after its method, so the two GuideBack buttons, under CharacterMenu
        // and GuideMenu, run the same method and Click presses whichever is shown.
        Btn(m.Alizeh, m, "NoAlizehOption");
        m.Calida = Closed("Calida", menu);
        m.CalidaText = Child("CalidaText", m.Calida).AddComponent<Text>();
        Btn(m.Calida, m, "NoCalidaOption");
        m.Kenward = Closed("Kenward", menu);
        m.KenwardText = Child("KenwardText", m.Kenward).AddComponent<Text>();
        Btn(m.Kenward, m, "NoKenwardOption");
        m.GuideMenu = Closed("GuideMenu", menu);
        m.CharacterMenu = Closed("CharacterMenu", menu);
        var info = new[] { "AlexInfo", "AlizInfo", "CaliInfo", "KenInfo" };
        // Panels follow the order of the names, so Info[0] is AlexInfoPanel and Info[3] is
        // KenInfoPanel, matching the info buttons built next.
        m.Info = info.Select(n => Closed(n + "Panel", m.CharacterMenu)).ToArray();
        var infoButtons = info.Select(n => Btn(m.CharacterMenu, m, n).gameObject).ToArray();
        Btn(m.CharacterMenu, m, "GuideBack");
        // The tests expect S to select entry 0 normally and entry 1, the Alizeh Yes button, while
        // Alizeh's dialogue is open.
        m.ButtonGameObject = new[]
        {
            m.Button[0].gameObject,
            Btn(m.Alizeh, m, "yesAlizehOption").gameObject,
            Btn(m.Calida, m, "yesCalidaOption").gameObject,
            Btn(m.Kenward, m, "YesKenwardOption").gameObject,
            Btn(m.GuideMenu, m, "GuideBack").gameObject,
            infoButtons[0],
        };
    }

    static void Gameplay()
    {
        var es = new GameObject("EventSystem").AddComponent<EventSystem>();
        var player = new GameObject("Player") { tag = "Player" };
        player.AddComponent<SoundEffect>().Woosh = Sound("Woosh", player);
        // CamSystem records (10, 2, 0) as its rest in Start, so shakes move the camera about that
        // point.
        var cam = new GameObject("Camera") { tag = "Shake" };
        cam.transform.position = new Vector3(10, 2, 0);
        cam.AddComponent<CamSystem>();
        new GameObject("GameManager").AddComponent<GameManager>();
        // The coin is not under any enemy, so Instantiate leaves each enemy copy's Coin field
        // pointing at this template rather than at a copy.
        var coin = new GameObject("Coin") { prefab = true };
        var spawner = new GameObject("EnemySpawner").AddComponent<EnemySpawner>();
        // Every spawned enemy starts at (0, 0, 10), the spawner's position.
        spawner.transform.position = new Vector3(0, 0, 10);
        spawner.Enemies = new[] { Enemy<GoblinAi>("Goblin", 5, coin), Enemy<SlimeAi>("Slime", 3, coin) };
        // One Loading object is shared by the pause menu and GoTo.
        var loading = Closed("Loading", null);
        var pause = new GameObject("PauseMenu").AddComponent<PauseMenu>();
        pause.ES = es;
        pause.Loading = loading;
        pause.Pausemenu = Closed("Pausemenu", pause.gameObject);
        pause.Button = Btn(pause.Pausemenu, pause, "BackButton").gameObject;
        Btn(pause.Pausemenu, pause, "LoadButton");
        new GameObject("GoTo").AddComponent<GoTo>().Loading = loading;
        var hits = new GameObject("Hits");
        hits.AddComponent<Text>();
        hits.AddComponent<UpdateHitValue>();
    }

    /// <summary>
    /// Builds a hidden template that only Instantiate uses; its parts are children, so a copy gets
    /// its own children and the AI's fields are remapped to them. The fields are set through
    /// dynamic, so T must have members with these names; only a SlimeAi gets the Animator through a
    /// field.
    /// </summary>
    static GameObject Enemy<T>(string name, int hp, GameObject coin) where T : MonoBehaviour, new()
    {
        var e = new GameObject(name) { prefab = true };
        e.AddComponent<Rigidbody>();
        var anim = e.AddComponent<Animator>();
        dynamic ai = e.AddComponent<T>();
        ai.HP = hp;
        ai.Coin = coin;
        ai.Shadow = Child("Shadow", e);
        ai.DeathFX = Closed("DeathFX", e);
        ai.HitFX = Child("HitFX", e).AddComponent<ParticleSystem>();
        ai.HitSfx = Sound("HitSfx", e);
        if (ai is SlimeAi) ai.anim = anim;
        return e;
    }

    static GameObject Child(string name, GameObject parent)
    {
        var o = new GameObject(name);
        // A null parent leaves the object at the root.
        o.transform.parent = parent?.transform;
        return o;
    }

    static GameObject Closed(string name, GameObject parent)
    {
        // Recording the name lets Program's report list the object while it is active.
        Toggled.Add(name);
        var o = Child(name, parent);
        o.SetActive(false);
        return o;
    }

    static AudioSource Sound(string name, GameObject parent) => Child(name, parent).AddComponent<AudioSource>();

    /// <summary>A button named after the script's public method that its onClick runs.</summary>
    static Button Btn(GameObject parent, MonoBehaviour script, string method)
    {
        var b = Child(method, parent).AddComponent<Button>();
        // The method must fit Action, taking no arguments and returning void; otherwise
        // CreateDelegate throws while the scene is being built.
        b.onClick.AddListener((Action)Delegate.CreateDelegate(typeof(Action), script, method));
        return b;
    }

    /// <summary>Goblin or Slime: the oldest one alive; else the active object of that name.</summary>
    public static GameObject Find(string name) => name switch
    {
        "Goblin" => Object.FindObjectsOfType<GoblinAi>().FirstOrDefault()?.gameObject,
        "Slime" => Object.FindObjectsOfType<SlimeAi>().FirstOrDefault()?.gameObject,
        _ => GameObject.Find(name),
    };

    /// <summary>Clicks the button of that name that is shown; null when it took, else why not.</summary>
    public static string Click(string name)
    {
        // Inactive buttons are included so a hidden one gives "not shown" instead of "no button";
        // template objects are still excluded.
        var buttons = Object.FindObjectsOfType<Button>(true).Where(b => b.gameObject.name == name).ToList();
        if (buttons.Count == 0) return "no button " + name;
        // Any stops at the first button that takes the click, so of several same-named buttons
        // only one fires.
        return buttons.Any(b => b.Click()) ? null : name + " is not shown or not interactable";
    }

    /// <summary>A collider on an object tagged tag enters (or stays in) the object's trigger.</summary>
    public static void Touch(GameObject obj, string tag, string message = "OnTriggerEnter")
    {
        // The object is named and tagged with the tag; its collider is what the handler receives.
        var other = new GameObject(tag) { tag = tag };
        // finally removes the object even when SendMessage throws, so no stray tagged object stays
        // for tag lookups.
        try { obj.SendMessage(message, other.AddComponent<Collider>()); }
        finally { Object.DestroyImmediate(other); }
    }
}
