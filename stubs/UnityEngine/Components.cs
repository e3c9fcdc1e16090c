// Stand-in for the game engine's API (the engine is a host these machines lack): math, the built-in
// components, time, input and saved settings, only as far as the game's scripts, the example and the tests call them.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using N = System.Numerics;

namespace UnityEngine
{
    public struct Vector3
    {
        public float x, y, z;
        public Vector3(float x, float y, float z) { this.x = x; this.y = y; this.z = z; }
        public static Vector3 forward => new Vector3(0, 0, 1);
        public static Vector3 operator +(Vector3 a, Vector3 b) => new Vector3(a.x + b.x, a.y + b.y, a.z + b.z);
        public static Vector3 operator -(Vector3 a, Vector3 b) => new Vector3(a.x - b.x, a.y - b.y, a.z - b.z);
        public static Vector3 operator *(Vector3 a, float d) => new Vector3(a.x * d, a.y * d, a.z * d);
        public static Vector3 operator /(Vector3 a, float d) => new Vector3(a.x / d, a.y / d, a.z / d);
        public static float Distance(Vector3 a, Vector3 b) => new N.Vector3(a.x - b.x, a.y - b.y, a.z - b.z).Length();
        public override string ToString() => FormattableString.Invariant($"({x:0.00}, {y:0.00}, {z:0.00})");
    }

    public struct Quaternion
    {
        N.Quaternion q;
        public static Quaternion identity => new Quaternion { q = N.Quaternion.Identity };
        /// <summary>Turns z degrees about z, then x about x, then y about y.</summary>
        public static Quaternion Euler(float x, float y, float z) =>
            new Quaternion { q = N.Quaternion.CreateFromYawPitchRoll(y * MathF.PI / 180, x * MathF.PI / 180, z * MathF.PI / 180) };
        public static Vector3 operator *(Quaternion rotation, Vector3 v)
        {
            var n = N.Vector3.Transform(new N.Vector3(v.x, v.y, v.z), rotation.q);
            return new Vector3(n.X, n.Y, n.Z);
        }
    }

    public enum ForceMode { Impulse }

    /// <summary>No physics simulation: velocity only changes when the scripts set it.</summary>
    public class Rigidbody : Component
    {
        public Vector3 velocity;
        public float mass = 1f;
        public bool useGravity = true;
        public void AddForce(Vector3 force, ForceMode mode) => velocity += force / mass;
    }

    public class Collider : Component { }

    /// <summary>Keeps the last trigger and the bools set, for a caller to read.</summary>
    public class Animator : Component
    {
        public string lastTrigger;
        Dictionary<string, bool> bools = new Dictionary<string, bool>();
        public void SetTrigger(string name) => lastTrigger = name;
        public void SetBool(string name, bool value) => bools = new Dictionary<string, bool>(bools) { [name] = value };
        public bool GetBool(string name) => bools.GetValueOrDefault(name);
    }

    public class AudioSource : Component
    {
        public int plays;
        public void Play() => plays++;
    }

    /// <summary>Plays for its duration in game time.</summary>
    public class ParticleSystem : Component
    {
        public float duration = 1f;
        double playedAt = double.NegativeInfinity;
        public void Play() => playedAt = Time.timeAsDouble;
        public bool isPlaying => Time.timeAsDouble < playedAt + duration;
    }

    public static class Time
    {
        public static float timeScale = 1f;
        public static float deltaTime;
        public static double timeAsDouble;
        public static double unscaledTimeAsDouble;
    }

    interface IWait { bool done { get; } }

    public class WaitForSeconds : IWait
    {
        readonly double until;
        public WaitForSeconds(float seconds) => until = Time.timeAsDouble + seconds;
        bool IWait.done => Time.timeAsDouble >= until;
    }

    public class WaitForSecondsRealtime : IWait
    {
        readonly double until;
        public WaitForSecondsRealtime(float seconds) => until = Time.unscaledTimeAsDouble + seconds;
        bool IWait.done => Time.unscaledTimeAsDouble >= until;
    }

    public enum KeyCode { A, D, S, U, Return, JoystickButton2, JoystickButton9, JoystickButton10, JoystickButton11, Joystick1Button7 }

    public static class Input
    {
        internal static readonly HashSet<KeyCode> down = new HashSet<KeyCode>();
        /// <summary>Stand-in only: the host presses a key; GetKeyDown holds it for the next frame.</summary>
        public static void Press(KeyCode key) => down.Add(key);
        public static bool GetKeyDown(KeyCode key) => down.Contains(key);
    }

    /// <summary>Kept in a small file of key=value lines, so a value saved in one run is read in the next.</summary>
    public static class PlayerPrefs
    {
        public static string path = Path.Combine(AppContext.BaseDirectory, "PlayerPrefs.txt");

        static Dictionary<string, int> Read() => File.Exists(path)
            ? File.ReadAllLines(path).Select(l => l.Split('=')).ToDictionary(p => p[0], p => int.Parse(p[1]))
            : new Dictionary<string, int>();

        public static int GetInt(string key, int defaultValue = 0) => Read().GetValueOrDefault(key, defaultValue);

        public static void SetInt(string key, int value)
        {
            var prefs = Read();
            prefs[key] = value;
            File.WriteAllLines(path, prefs.Select(p => p.Key + "=" + p.Value));
        }
    }
}
