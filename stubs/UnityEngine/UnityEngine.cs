// Stand-in for the Unity engine: the objects, maths, time, input and frame loop that the game's
// scripts and their host call, doing their real work; no graphics or sound device behind them.
using System;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine {
    public class Object {
        public string name;
    }

    public class Texture : Object {}

    public class Texture2D : Texture {}

    public class Material {
        public Texture mainTexture;
    }

    public class GameObject : Object {
        private readonly List<Component> components = new List<Component>();
        public Transform transform = new Transform();

        public GameObject(string name) {
            this.name = name;
            Engine.objects.Add(this);
        }

        /// <summary>
        /// Unlike Unity, which runs a new MonoBehaviour's Awake at once on an active object, this
        /// only lists it; Engine.Frame runs Awake and Start for listed behaviours on the first
        /// frame alone, so one added later gets neither.
        /// </summary>
        public T AddComponent<T>() where T : Component, new() {
            T component = new T { gameObject = this };
            components.Add(component);
            if (component is MonoBehaviour behaviour) {
                Engine.behaviours.Add(behaviour);
            }
            return component;
        }

        public T GetComponent<T>() where T : Component {
            return (T)components.Find(c => c is T);
        }
    }

    public class Component : Object {
        public GameObject gameObject;
    }

    public class MonoBehaviour : Component {
        public static void print(object message) {
            Console.Error.WriteLine(message);
        }
    }

    public class Transform {
        public Vector3 position;
        public Quaternion rotation = new Quaternion(0, 0, 0, 1);

        // moves along the object's own axes
        public void Translate(Vector3 translation) {
            position = position + rotation * translation;
        }
    }

    public class Renderer : Component {
        public bool enabled = true;
        public Material material = new Material();
    }

    public class AudioSource : Component {
        public float volume = 1;
        public bool isPlaying;

        /// <summary>
        /// Plays no sound, unlike Unity: it only records the object's name in Engine.sounds for the
        /// host to print.
        /// </summary>
        public void Play() {
            isPlaying = true;
            Engine.sounds.Add(gameObject.name);
        }

        public void Stop() {
            isPlaying = false;
        }
    }

    public struct Vector3 {
        public float x, y, z;
        public static Vector3 forward = new Vector3(0, 0, 1);

        public Vector3(float x, float y, float z) {
            this.x = x;
            this.y = y;
            this.z = z;
        }

        public static Vector3 operator +(Vector3 a, Vector3 b) => new Vector3(a.x + b.x, a.y + b.y, a.z + b.z);
        public static Vector3 operator *(Vector3 a, float d) => new Vector3(a.x * d, a.y * d, a.z * d);
        public override string ToString() => $"({x:0.00}, {y:0.00}, {z:0.00})";
    }

    public struct Quaternion {
        public float x, y, z, w;

        public Quaternion(float x, float y, float z, float w) {
            this.x = x;
            this.y = y;
            this.z = z;
            this.w = w;
        }

        private static Quaternion AngleAxis(float degrees, float x, float y, float z) {
            float half = degrees * MathF.PI / 360, sin = MathF.Sin(half);
            return new Quaternion(x * sin, y * sin, z * sin, MathF.Cos(half));
        }

        // about z, then x, then y, as Unity turns
        public static Quaternion Euler(float x, float y, float z) {
            return AngleAxis(y, 0, 1, 0) * AngleAxis(x, 1, 0, 0) * AngleAxis(z, 0, 0, 1);
        }

        public static Quaternion operator *(Quaternion a, Quaternion b) => new Quaternion(
            a.w * b.x + a.x * b.w + a.y * b.z - a.z * b.y,
            a.w * b.y - a.x * b.z + a.y * b.w + a.z * b.x,
            a.w * b.z + a.x * b.y - a.y * b.x + a.z * b.w,
            a.w * b.w - a.x * b.x - a.y * b.y - a.z * b.z);

        public static Vector3 operator *(Quaternion q, Vector3 v) {
            Quaternion r = q * new Quaternion(v.x, v.y, v.z, 0) * new Quaternion(-q.x, -q.y, -q.z, q.w);
            return new Vector3(r.x, r.y, r.z);
        }
    }

    public struct Color {
        public float r, g, b, a;

        public Color(float r, float g, float b, float a) {
            this.r = r;
            this.g = g;
            this.b = b;
            this.a = a;
        }
    }

    public enum KeyCode {
        None,
        Alpha0, Alpha1, Alpha2, Alpha3, Alpha4, Alpha5, Alpha6, Alpha7, Alpha8, Alpha9,
        Keypad0, Keypad1, Keypad2, Keypad3, Keypad4, Keypad5, Keypad6, Keypad7, Keypad8, Keypad9
    }

    public static class Input {
        public static bool GetKeyUp(KeyCode key) => key == Engine.key;
    }

    public static class Time {
        public static int frameCount;
        public static float time, deltaTime;
    }

    public static class Random {
        private static readonly System.Random random = new System.Random();

        public static int Range(int min, int max) => random.Next(min, max);
    }

    public static class Screen {
        /// <summary>
        /// Fixed at 800 by 600 and assignable here; in Unity these report the real screen size and
        /// are read-only.
        /// </summary>
        public static int width = 800, height = 600;
    }

    public static class Application {
        /// <summary>
        /// Unity closes the player here; this only sets Engine.quit, which the host's command loop
        /// checks.
        /// </summary>
        public static void Quit() {
            Engine.quit = true;
        }
    }

    // The player's part: the scene's objects, and the frame loop that calls the scripts by name.
    public static class Engine {
        public const float frameTime = 0.02f;
        public static readonly List<GameObject> objects = new List<GameObject>();
        public static readonly List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
        public static readonly List<string> texts = new List<string>(), sounds = new List<string>();
        public static KeyCode key;
        public static Vector3? click;
        public static bool quit;

        public static void LoadScene() {
            objects.Clear();
            behaviours.Clear();
            sounds.Clear();
            Time.frameCount = 0;
            Time.time = 0;
            quit = false;
        }

        // one frame, with the key released and the screen point clicked in it
        public static void Frame(KeyCode key = KeyCode.None, Vector3? click = null) {
            if (Time.frameCount == 0) {
                Call("Awake");
                Call("Start");
            }
            Engine.key = key;
            Engine.click = click;
            Time.frameCount++;
            Time.deltaTime = frameTime;
            Time.time += frameTime;
            Call("Update");
            texts.Clear();
            // Unity may call OnGUI several times in a frame, once per GUI event; here it runs once
            // per behaviour, after every Update.
            foreach (MonoBehaviour behaviour in behaviours) {
                GUI.skin = GUI.defaultSkin;
                Call(behaviour, "OnGUI");
            }
        }

        private static void Call(string method) {
            foreach (MonoBehaviour behaviour in behaviours) {
                Call(behaviour, method);
            }
        }

        private static void Call(MonoBehaviour behaviour, string method) {
            behaviour.GetType().GetMethod(method, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)
                ?.Invoke(behaviour, BindingFlags.DoNotWrapExceptions, null, null, null);
        }
    }
}
