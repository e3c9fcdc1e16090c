/*
 * xUnit tests that build each scene with Scenes.Build and run it frame by frame, checking the game
 * scripts only by what they leave behind: active objects, texts, the selected UI object, play
 * counts, velocities, animator triggers, static round state and the active scene name. The
 * constructor resets the state that outlives a scene before each test. Load, After and Spawn give
 * the common setups: a started scene, an event bracketed in time, and one enemy with the spawner
 * held back.
 */
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;
using Object = UnityEngine.Object;

// The engine's state is static, so the tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>Each scene is built by the example's own builder and driven through the stand-in's frame loop.</summary>
public class GameTests
{
    public GameTests()
    {
        // A temporary prefs file, deleted so no saved wallet exists; the game's own prefs file is
        // never touched.
        PlayerPrefs.path = Path.Combine(Path.GetTempPath(), "GameTests.PlayerPrefs.txt");
        File.Delete(PlayerPrefs.path);
        // Pause and hitstop tests leave timeScale changed, so each test starts at 1.
        Time.timeScale = 1;
        SceneManager.sceneBuilder = Scenes.Build;
    }

    static void Load(string scene)
    {
        SceneManager.LoadScene(scene);
        // The frame makes every live script run Start before the test looks.
        Engine.Frame();
    }

    static string Scene => SceneManager.GetActiveScene().name;

    /// <summary>Asserts that what is checked happens between 0.2 s before and 0.1 s after the given seconds.</summary>
    static void After(float seconds, System.Func<bool> happened)
    {
        // Run rounds to frames: After(15.5f) runs 918 frames (15.3 s), asserts not yet, then 18
        // more (0.3 s) and asserts it has happened, counted from the call.
        Engine.Run(seconds - 0.2f);
        Assert.False(happened());
        Engine.Run(0.3f);
        Assert.True(happened());
    }

    /// <summary>
    /// GameObject.Find skips inactive and destroyed objects, so both read as not shown.
    /// </summary>
    static bool Shown(string name) => GameObject.Find(name) != null;
    static T One<T>() => Object.FindObjectsOfType<T>()[0];
    /// <summary>
    /// The key is only down during the frame that follows.
    /// </summary>
    static void Press(KeyCode key) { Input.Press(key); Engine.Frame(); }
    static string Selected => One<EventSystem>().currentSelectedGameObject.name;
    static int Coins => Object.FindObjectsOfType<Transform>().Count(t => t.gameObject.name == "Coin(Clone)");

    /// <summary>An enemy from the spawner's prefab at z, with the spawner itself held back.</summary>
    static GameObject Spawn(int prefab, float z)
    {
        // No frame yet, so MaxEnemies is 0 before the spawner's Start, and its first check spawns
        // nothing.
        SceneManager.LoadScene("Gameplay");
        One<EnemySpawner>().MaxEnemies = 0;
        Engine.Frame();
        var e = Object.Instantiate(One<EnemySpawner>().Enemies[prefab], new Vector3(0, 0, z), Quaternion.identity);
        // This frame runs the new enemy's Start.
        Engine.Frame();
        return e;
    }

    /// <summary>
    /// Rigidbody and Animator are not MonoBehaviours, so the first MonoBehaviour is the AI.
    /// </summary>
    static dynamic Ai(GameObject e) => e.GetComponent<MonoBehaviour>();
    static bool Alive(GameObject o) => Object.FindObjectsOfType<Transform>().Any(t => t.gameObject == o);
    /// <summary>The velocity's up and along-z parts, rounded off the rotation's float error.</summary>
    static (double, double) Knock(GameObject e)
    {
        // Rounding to 3 places turns a float error such as -4.9999998 into -5.
        var v = e.GetComponent<Rigidbody>().velocity;
        return (System.Math.Round(v.y, 3), System.Math.Round(v.z, 3));
    }
    static string Trigger(GameObject e) => e.GetComponent<Animator>().lastTrigger;

    [Fact]
    public void Cutscene_ShowsLoadingThenLoadsGameplay()
    {
        Load("LoadCutscene");
        // Loading shows about 15.5 s after the load, then Gameplay follows about 2 s later.
        After(15.5f, () => Shown("Loading"));
        After(2f, () => Scene == "Gameplay");
    }

    [Fact]
    public void RewardScene_SavesWalletThenReturnsToMenu()
    {
        // Expected: the reward scene adds 10000 to 5 and saves 10005 under playerWallet, the key
        // GameManager reads on Gameplay start.
        GameManager.wallet = 5;
        Load("LoadMainMenu");
        Assert.Equal(10005, GameManager.wallet);
        Assert.Equal(10005, PlayerPrefs.GetInt("playerWallet"));
        After(8f, () => Shown("Loading"));
        After(2f, () => Scene == "MainMenu");
    }

    [Theory]
    [InlineData("Alizeh", "yesAlizehOption", "NoAlizehOption", 1, "CharacterMenu")]
    [InlineData("Calida", "yesCalidaOption", "NoCalidaOption", 2, "CharacterMenu")]
    [InlineData("Kenward", "YesKenwardOption", "NoKenwardOption", 0, "GuideMenu")]
    public void MainMenu_DialogueLocksAnswersAndUnlocks(string who, string yes, string no, int selectID, string menu)
    {
        Load("MainMenu");
        Assert.Null(Scenes.Click("Selected" + who));
        Assert.True(Shown(who));
        var text = GameObject.Find(who + "Text").GetComponent<Text>();
        Assert.NotEmpty(text.text);
        // While a dialogue is open, the other character buttons refuse clicks, so Click returns a
        // message.
        Assert.All(One<MainMenuScript>().Button, b => Assert.False(b.interactable));
        Assert.NotNull(Scenes.Click("SelectedCalida"));

        var question = text.text;
        // No changes the text, keeps the dialogue open past 1.1 s, closes it by 1.3 s and returns
        // focus to SelectedAlizeh.
        Scenes.Click(no);
        Assert.NotEqual(question, text.text);
        Engine.Run(1.1f);
        Assert.True(Shown(who));
        Engine.Run(0.2f);
        Assert.False(Shown(who));
        Assert.Equal("SelectedAlizeh", Selected);

        Assert.Null(Scenes.Click("Selected" + who));
        Scenes.Click(yes);
        Engine.Run(1.3f);
        Assert.Equal(selectID, MainMenuScript.selectID);
        Assert.False(Shown(who));
        Assert.True(Shown(menu));
        // Two GuideBack buttons exist; Click presses the one that is shown.
        Assert.Null(Scenes.Click("GuideBack"));
        Assert.False(Shown(menu));
        Assert.Null(Scenes.Click("Selected" + who));
    }

    [Fact]
    public void MainMenu_InfoButtonShowsItsPanelOnly()
    {
        Load("MainMenu");
        Scenes.Click("SelectedAlizeh");
        Scenes.Click("yesAlizehOption");
        Engine.Run(1.3f);
        var info = new[] { "AlexInfo", "AlizInfo", "CaliInfo", "KenInfo" };
        foreach (var n in info)
        {
            Assert.Null(Scenes.Click(n));
            // Each info button must leave exactly its own panel shown.
            Assert.Equal(new[] { n }, info.Where(i => Shown(i + "Panel")));
        }
    }

    [Fact]
    public void MainMenu_KeysPlaySoundsAndSRefocusesUnlessADialogueHolds()
    {
        Load("MainMenu");
        var menu = One<MainMenuScript>();
        Press(KeyCode.A);
        Press(KeyCode.D);
        Press(KeyCode.U);
        // A and D each play Cursor, and U plays Select.
        Assert.Equal(2, menu.Cursor.plays);
        Assert.Equal(1, menu.Select.plays);

        One<EventSystem>().SetSelectedGameObject(GameObject.Find("SelectedKenward"));
        Press(KeyCode.S);
        Assert.Equal("SelectedAlizeh", Selected);
        Scenes.Click("SelectedAlizeh");
        // With Alizeh's dialogue open, S focuses its Yes button instead of the first menu button.
        Press(KeyCode.S);
        Assert.Equal("yesAlizehOption", Selected);
    }

    [Fact]
    public void PauseMenu_PausesResumesAndLoadsMenuOnce()
    {
        Load("Gameplay");
        // Return is ignored while control is disabled.
        GameManager.enableControl = false;
        Press(KeyCode.Return);
        Assert.False(Shown("Pausemenu"));
        GameManager.enableControl = true;
        Press(KeyCode.Return);
        Assert.True(Shown("Pausemenu"));
        Assert.Equal("BackButton", Selected);
        Assert.Equal(0, Time.timeScale);
        Assert.Null(Scenes.Click("BackButton"));
        Assert.False(Shown("Pausemenu"));
        Assert.Equal(1, Time.timeScale);

        Press(KeyCode.Return);
        Assert.Null(Scenes.Click("LoadButton"));
        // After a click on LoadButton, timeScale is back at 1 and Loading shows; a second pause
        // and click leaves it at 0, yet the scene still changes about 3 s later, so that wait
        // cannot run on scaled time.
        Assert.Equal(1, Time.timeScale);
        Assert.True(Shown("Loading"));
        Press(KeyCode.Return);
        Scenes.Click("LoadButton");
        Assert.Equal(0, Time.timeScale);
        After(3f, () => Scene == "MainMenu");
    }

    [Fact]
    public void GoTo_UReturnsToMenuOnRealtime()
    {
        Load("Gameplay");
        // With timeScale at 0, scaled time stands still, so the 3 s wait must run on real time.
        Time.timeScale = 0;
        Press(KeyCode.U);
        Assert.True(Shown("Loading"));
        After(3f, () => Scene == "MainMenu");
    }

    [Fact]
    public void HitLabel_FollowsHitValue()
    {
        Load("Gameplay");
        GameManager.HitValue = 7;
        // The label is refreshed on the next frame.
        Engine.Frame();
        Assert.Equal("7 Hits", GameObject.Find("Hits").GetComponent<Text>().text);
    }

    [Fact]
    public void Woosh_AnimationEventPlaysSound()
    {
        Load("Gameplay");
        GameObject.Find("Player").SendMessage("WooshPlay");
        Assert.Equal(1, GameObject.Find("Woosh").GetComponent<AudioSource>().plays);
    }

    [Fact]
    public void Goblin_ChasesStopsAndAttacks()
    {
        var g = Spawn(0, 10);
        // Starting at z 10, the ranges imply about 2 units per second: near 8 after 1 s, stopped
        // near 2 after 4.5 s.
        Engine.Run(1);
        Assert.InRange(g.transform.position.z, 7.9f, 8.0f);
        Assert.True(g.GetComponent<Animator>().GetBool("Walk"));
        Engine.Run(3.5f);
        Assert.InRange(g.transform.position.z, 1.95f, 2.05f);
        Assert.False(g.GetComponent<Animator>().GetBool("Walk"));
        Engine.Run(1.1f);
        Assert.Equal("Attack", Trigger(g));
        g.SendMessage("AddForce");
        // The AddForce animation event sends the goblin down z at 5.
        Assert.Equal((0, -5), Knock(g));
    }

    [Theory]
    [InlineData(0, 3, "AirHit")]
    [InlineData(1, 2, "Death")]
    public void Enemy_DiesOnceAtZeroHpDroppingCoins(int prefab, int coins, string trigger)
    {
        var e = Spawn(prefab, 10);
        Ai(e).HP = 1;
        // With HP 1, one L hit kills; the frame after, it must drop 3 coins (Goblin) or 2 (Slime)
        // and count itself out, and a second frame must not repeat that.
        Scenes.Touch(e, "L");
        Engine.Frame();
        Assert.Equal(coins, Coins);
        Assert.True(Shown("DeathFX"));
        Assert.Equal(trigger, Trigger(e));
        Assert.Equal(0, EnemySpawner.enemyCounter);
        Engine.Frame();
        Assert.Equal(0, EnemySpawner.enemyCounter);
        Assert.Equal(coins, Coins);
    }

    [Fact]
    public void Slime_ChasesLeapsAndWindsUpAgainAfterLandingOrAGroundHit()
    {
        var s = Spawn(1, 6);
        Engine.Run(1);
        // From z 6 the slime moves about 1 unit per second.
        Assert.InRange(s.transform.position.z, 4.95f, 5.05f);
        Engine.Run(3.9f);
        Assert.Null(Trigger(s));
        Engine.Run(0.2f);
        Assert.Equal("Attack", Trigger(s));
        // The leap sets velocity up 8 and down z 3.
        Assert.Equal((8, -3), Knock(s));

        Scenes.Touch(s, "Ground");
        Assert.Equal("AirHit", Trigger(s));
        Engine.Run(3.1f);
        Assert.Equal("Attack", Trigger(s));
        Scenes.Touch(s, "Ground");
        Engine.Run(1);
        Scenes.Touch(s, "L");
        // After an L hit, the next Attack must come between 2.85 and 3.15 s later.
        After(3.05f, () => Trigger(s) == "Attack");
        s.transform.position = new Vector3(0, 0, 1);
        Scenes.Touch(s, "Ground");
        Engine.Run(3.1f);
        Assert.Equal("Attack", Trigger(s));
    }

    [Fact]
    public void Spawner_SpawnsUpToMaxOnScaledTimeThenRoundEndKillsAll()
    {
        // No frame yet, so RoundTime and MaxEnemies are set before the spawner's Start reads them.
        SceneManager.LoadScene("Gameplay");
        One<EnemySpawner>().RoundTime = 5;
        One<EnemySpawner>().MaxEnemies = 2;
        Engine.Run(4.5f);
        Assert.InRange(EnemySpawner.timeleft, 0.45f, 0.55f);
        Assert.Equal(2, EnemySpawner.enemyCounter);
        // Two spawns alternate the prefabs, one of each kind.
        Assert.Single(Object.FindObjectsOfType<GoblinAi>());
        Assert.Single(Object.FindObjectsOfType<SlimeAi>());
        Time.timeScale = 0;
        // At timeScale 0 the timer stays near 0.5.
        Engine.Run(1);
        Assert.InRange(EnemySpawner.timeleft, 0.45f, 0.55f);
        Time.timeScale = 1;
        Engine.Run(0.6f);
        Assert.Equal(0, EnemySpawner.timeleft);
        Assert.Equal(0, EnemySpawner.enemyCounter);
        // The round end kills both: 3 goblin coins plus 2 slime coins.
        Assert.Equal(5, Coins);
    }

    [Fact]
    public void CamShake_HitMovesCameraThenLeavesItAtRest()
    {
        var g = Spawn(0, 10);
        var cam = GameObject.FindGameObjectWithTag("Shake").transform;
        var rest = cam.position;
        Scenes.Touch(g, "Push");
        Assert.NotEqual(rest, cam.position);
        Engine.Run(0.3f);
        // Six shakes of 0.03 s real time take 0.18 s, so the camera is at rest by 0.3 s.
        Assert.Equal(rest, cam.position);
    }

    [Fact]
    public void RoundStart_ReadsSavedWalletAndResetsRound()
    {
        // Saved before the scene loads; Gameplay must read it and reset the other round statics.
        PlayerPrefs.SetInt("playerWallet", 1234);
        GameManager.HitValue = 9;
        GameManager.PlayerHP = 0;
        GameManager.enableControl = false;
        Load("Gameplay");
        Assert.Equal(1234, GameManager.wallet);
        Assert.Equal(0, GameManager.HitValue);
        Assert.True(GameManager.PlayerHP > 0);
        Assert.True(GameManager.enableControl);
    }

    [Theory]
    [InlineData(0)]
    [InlineData(1)]
    public void Hitstop_CostsOneHpAndHitAndFreezesUnlessItKills(int prefab)
    {
        var e = Spawn(prefab, 10);
        Ai(e).HP = 2;
        Scenes.Touch(e, "L");
        Assert.Equal(1, Ai(e).HP);
        Assert.Equal(1, GameManager.HitValue);
        // A hit that does not kill freezes time with timeScale 0, and time is back at 1 within 0.1
        // s.
        Assert.Equal(0, Time.timeScale);
        Engine.Run(0.1f);
        Assert.Equal(1, Time.timeScale);
        Time.timeScale = 0.5f;
        Scenes.Touch(e, "L");
        // The killing hit leaves a prior timeScale of 0.5 untouched.
        Assert.Equal(0.5f, Time.timeScale);
        Engine.Run(0.1f);
        Assert.Equal(0.5f, Time.timeScale);

        e = Spawn(prefab, 10);
        Ai(e).HP = 2;
        Scenes.Touch(e, "L");
        Scenes.Touch(e, "L");
        Engine.Run(0.1f);
        // A freeze from the first hit still ends at 1 when a killing hit follows at once.
        Assert.Equal(1, Time.timeScale);
    }

    [Theory]
    [InlineData(0, false, "L", 0, 4, "GroundHit", 1)]
    [InlineData(0, true, "L", 3.5f, 2, "AirHit", 1)]
    [InlineData(0, false, "LA", 8, 1, "LaunchHit", 1)]
    [InlineData(0, false, "Push", 0, 6, null, 0)]
    [InlineData(0, false, "H", 6, 6, "LaunchHit", 1)]
    [InlineData(0, false, "DB", -2, 5, "AirHit", 1)]
    [InlineData(0, false, "Wall", 6, -6, "LaunchHit", 0)]
    [InlineData(0, false, "SpecialH", 6, 8, "LaunchHit", 0)]
    [InlineData(0, false, "SpecialLaunch", 6, 1, "AirHit", 1)]
    [InlineData(0, false, "D", 0, 4, "GroundHit", 1)]
    [InlineData(0, true, "D", 5, 6, "LaunchHit", 1)]
    [InlineData(0, false, "B", 5, 1, "AirHit", 1)]
    [InlineData(1, false, "H", 6, 6, "AirHit", 1)]
    [InlineData(1, false, "Wall", 6, -6, "Death", 0)]
    [InlineData(1, false, "SpecialLaunch", 6, 1, "LaunchHit", 1)]
    public void Hitbox_TagSetsKnockbackAnimationAndHpCost(int prefab, bool air, string tag, float up, float back, string trigger, int cost)
    {
        var e = Spawn(prefab, 10);
        // Air rows launch first with LA; HP is read after that, so only the tested hit's cost is
        // counted.
        if (air) Scenes.Touch(e, "LA");
        int hp = Ai(e).HP;
        Scenes.Touch(e, tag);
        // For example, tag L on the ground expects velocity (y 0, z 4), trigger GroundHit and 1 HP
        // lost; Push costs nothing and sets no trigger.
        Assert.Equal((up, back), Knock(e));
        Assert.Equal(trigger, Trigger(e));
        Assert.Equal(hp - cost, Ai(e).HP);
    }

    [Fact]
    public void PlayerContact_TurnsPlayerToFaceEnemy()
    {
        var g = Spawn(0, 10);
        var player = GameObject.Find("Player").transform;
        // The player faces -z; contact with the enemy at z 10 must turn it to face +z.
        player.rotation = Quaternion.Euler(0, 180, 0);
        Scenes.Touch(g, "Player");
        Assert.Equal(1, player.forward.z, 3);
    }

    [Fact]
    public void Wall_StunsUntilResetState()
    {
        var g = Spawn(0, 10);
        var z = g.transform.position.z;
        Scenes.Touch(g, "Wall");
        Scenes.Touch(g, "Ground");
        Assert.Equal("Stand", Trigger(g));
        Engine.Run(1);
        // After Wall and then Ground, the goblin stands still until the ResetState animation
        // event, then walks about 2 units in a second.
        Assert.Equal(z, g.transform.position.z);
        g.SendMessage("ResetState");
        Engine.Run(1);
        Assert.True(g.transform.position.z < z - 1.9f);
    }

    [Fact]
    public void B_InTheAirSpikesThenBouncesOnceBeforeLanding()
    {
        var g = Spawn(0, 10);
        Scenes.Touch(g, "LA");
        Scenes.Touch(g, "B");
        // B in the air spikes it down at 8; the first landing bounces it up at 6, and the second
        // landing stands it up.
        Assert.Equal(-8, Knock(g).Item1);
        Scenes.Touch(g, "Ground");
        Assert.Equal(6, Knock(g).Item1);
        Assert.Equal("AirHit", Trigger(g));
        Engine.Run(0.2f);
        Scenes.Touch(g, "Ground");
        Assert.Equal("Stand", Trigger(g));
    }

    [Fact]
    public void StayInA_ReplaysEffectsOnlyOnceTheBurstEnds()
    {
        var g = Spawn(0, 10);
        AudioSource sfx = Ai(g).HitSfx;
        Scenes.Touch(g, "A", "OnTriggerStay");
        Scenes.Touch(g, "A", "OnTriggerStay");
        // The second stay within the burst replays nothing; HitFX lasts its default 1 s of game
        // time, so after 1.1 s a stay plays the sound again.
        Assert.Equal(1, sfx.plays);
        Assert.Equal(1, Knock(g).Item1);
        Engine.Run(1.1f);
        Scenes.Touch(g, "A", "OnTriggerStay");
        Assert.Equal(2, sfx.plays);
    }

    [Theory]
    [InlineData(0)]
    [InlineData(1)]
    public void Corpse_RemovedOnLandingOrOneSecondAfterAWall(int prefab)
    {
        var e = Spawn(prefab, 10);
        Ai(e).HP = 0;
        Engine.Frame();
        // A corpse that touches the ground is removed by the next frame.
        Scenes.Touch(e, "Ground");
        Engine.Frame();
        Assert.False(Alive(e));

        e = Spawn(prefab, 10);
        Ai(e).HP = 0;
        Engine.Frame();
        Scenes.Touch(e, "Wall");
        // A corpse hitting a wall loses gravity and is removed between 0.9 and 1.1 s later.
        Assert.False(e.GetComponent<Rigidbody>().useGravity);
        Engine.Run(0.9f);
        Assert.True(Alive(e));
        Engine.Run(0.2f);
        Assert.False(Alive(e));
    }
}
