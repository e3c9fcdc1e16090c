// The start: does the engine's part for the game's scripts. Builds the scene named on the command line
// (MainMenu by default), reads one command a line from standard input (wait S, key K, click B,
// touch O TAG, stay O TAG, event O M) and after each reports what a player would see.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using static System.FormattableString;
using Object = UnityEngine.Object;

// Must be set before LoadScene, which clears the engine's lists and then hands the scene name to
// this builder.
SceneManager.sceneBuilder = Scenes.Build;
// An unknown scene name makes Scenes.Build throw ArgumentException; its message is printed and the
// process exits with code 1.
try { SceneManager.LoadScene(args.Length > 0 ? args[0] : "MainMenu"); }
catch (ArgumentException e) { Console.WriteLine(e.Message); return 1; }
// One frame runs before the first report so every live behaviour has had Start and one Update; the
// empty dictionary makes any source already played show under sounds.
Engine.Frame();
Report(new Dictionary<AudioSource, int>());
for (string line; (line = Console.ReadLine()) != null;)
{
    // Play counts from before the command, so the report lists only sounds played by it; a source
    // created during the command is missing here and counts from 0.
    var before = Object.FindObjectsOfType<AudioSource>().ToDictionary(a => a, a => a.plays);
    string said;
    // RemoveEmptyEntries drops repeated spaces; an empty line gives no parts, so FirstOrDefault is
    // null and Do answers "can't read: ".
    try { said = Do(line.Split(' ', StringSplitOptions.RemoveEmptyEntries)); }
    catch (MissingMethodException e) { said = e.Message; }
    // A non-null result is a refusal or error and replaces the report; null means the command took
    // effect.
    if (said != null) Console.WriteLine(said);
    else Report(before);
}
return 0;

string Do(string[] p)
{
    // A known word with the wrong count or an unparsable argument matches no case and falls
    // through to "can't read".
    switch (p.FirstOrDefault(), p.Length)
    {
        // Invariant culture so "0.5" parses the same everywhere; Run rounds seconds/step to whole
        // frames, so "wait 1" runs 60 frames and "wait 0.001" runs none.
        case ("wait", 2) when float.TryParse(p[1], NumberStyles.Float, CultureInfo.InvariantCulture, out var s):
            Engine.Run(s);
            return null;
        case ("key", 2) when Enum.TryParse<KeyCode>(p[1], out var k):
            // Frame clears the pressed keys after LateUpdate, so the key reads as down for exactly
            // this one frame.
            Input.Press(k);
            Engine.Frame();
            return null;
        case ("click", 2):
            return Scenes.Click(p[1]);
        case ("touch" or "stay" or "event", 3):
            var o = Scenes.Find(p[1]);
            if (o == null) return "no object " + p[1];
            if (p[0] == "event") o.SendMessage(p[2]);
            else Scenes.Touch(o, p[2], p[0] == "touch" ? "OnTriggerEnter" : "OnTriggerStay");
            return null;
    }
    return "can't read: " + string.Join(' ', p);
}

void Report(Dictionary<AudioSource, int> before)
{
    // Invariant formatting keeps decimal points the same in every culture.
    Console.WriteLine(Invariant($"[{SceneManager.GetActiveScene().name}] timeScale {Time.timeScale}, hits {GameManager.HitValue}, wallet {GameManager.wallet}, player HP {GameManager.PlayerHP}, time left {EnemySpawner.timeleft:0.0}, enemies {EnemySpawner.enemyCounter}"));
    // Every GameObject has a Transform, so this lists each live object once.
    var live = Object.FindObjectsOfType<Transform>().Select(t => t.gameObject).ToList();
    List("shown", live.Where(o => Scenes.Toggled.Contains(o.name)).Select(o => o.name));
    List("selected", Object.FindObjectsOfType<EventSystem>().Select(e => e.currentSelectedGameObject?.name ?? "nothing"));
    List("texts", Object.FindObjectsOfType<Text>().Select(t => $"{t.gameObject.name} \"{t.text}\""));
    // HP is read through dynamic, so either AI type works by member name.
    foreach (var e in Object.FindObjectsOfType<MonoBehaviour>().Where(m => m is GoblinAi || m is SlimeAi))
        Console.WriteLine(Invariant($"  {e.gameObject.name}: HP {((dynamic)e).HP}, z {e.transform.position.z:0.00}, velocity {e.GetComponent<Rigidbody>().velocity}, trigger {e.GetComponent<Animator>().lastTrigger}"));
    // The one-element array filtered by n > 0 prints the coins line only when at least one coin
    // copy exists.
    List("coins", new[] { live.Count(o => o.name == "Coin(Clone)") }.Where(n => n > 0).Select(n => n.ToString()));
    List("camera", live.Where(o => o.tag == "Shake").Select(o => o.transform.position.ToString()));
    // Only sources whose play count rose since the snapshot taken before the command.
    List("sounds", Object.FindObjectsOfType<AudioSource>().Where(a => a.plays > before.GetValueOrDefault(a)).Select(a => a.gameObject.name));
}

void List(string what, IEnumerable<string> items)
{
    // Listed once so the count check and the join see the same items; an empty list prints
    // nothing.
    var shown = items.ToList();
    if (shown.Count > 0) Console.WriteLine($"  {what}: {string.Join(", ", shown)}");
}
