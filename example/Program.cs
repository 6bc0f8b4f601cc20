// The Unity player's part: builds the game's scene in code and runs its frames on typed commands,
// printing the screen after each.
using System;
using System.Linq;
using UnityEngine;

const string usage = "commands: key NAME (a KeyCode, such as Alpha1 or Keypad1) | click X Y | wait SECONDS";
// Builds every object now; the scripts' Awake and Start wait for the first Engine.Frame, so the
// first command also starts the game.
Main main = Scene.Load();
Console.WriteLine(usage);
string line;
// Ends at the end of input or after a frame in which Application.Quit set Engine.quit.
while (!Engine.quit && (line = Console.ReadLine()) != null) {
    string[] words = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
    string command = words.Length > 0 ? words[0] : null;
    // IsDefined matches names only, with case, so "alpha1" or a bare "1", which Enum.Parse would
    // take, falls to the usage line.
    if (command == "key" && words.Length == 2 && Enum.IsDefined(typeof(KeyCode), words[1])) {
        Engine.Frame(Enum.Parse<KeyCode>(words[1]));
    } else if (command == "click" && words.Length == 3 && float.TryParse(words[1], out float x) && float.TryParse(words[2], out float y)) {
        // The point is in GUI screen units; GUI's hit test compares it with each control's rect,
        // so a click on no control is a frame with no input.
        Engine.Frame(KeyCode.None, new Vector3(x, y, 0));
    } else if (command == "wait" && words.Length == 2 && float.TryParse(words[1], out float seconds)) {
        // Frames are seconds over the 0.02 s frame time, rounded: "wait 0.5" runs 25 empty frames;
        // zero or less runs none yet still prints the screen.
        for (int frame = 0; frame < Math.Round(seconds / Engine.frameTime); frame++) {
            Engine.Frame();
        }
    } else {
        Console.WriteLine(usage);
        continue;
    }
    // Frame clears Engine.texts before the GUI pass, so this prints only the last frame's labels,
    // with empty ones left out.
    Console.WriteLine(string.Join(" | ", Engine.texts.Where(text => text != "")));
    foreach (GameObject o in Engine.objects) {
        if (o.GetComponent<Renderer>() is Renderer renderer) {
            Console.WriteLine($"{o.name} {(renderer.enabled ? "shown" : "hidden")} {renderer.material.mainTexture?.name}"
                + (o == main.bone ? " " + o.transform.position : ""));
        }
    }
    Console.WriteLine("sounds: " + string.Join(" ", Engine.sounds));
    // Each report then lists only the sounds played since the previous one; the first also holds
    // bgMusic, started by Scene.Load.
    Engine.sounds.Clear();
}

// The scene that Unity would load: the objects that Main's fields expect, with blank pictures.
public static class Scene {
    private static Texture2D[] Pictures(string name, int count) {
        return Enumerable.Range(0, count).Select(i => new Texture2D { name = name + "[" + i + "]" }).ToArray();
    }

    private static GameObject Shown(string name, Texture picture) {
        GameObject o = new GameObject(name);
        o.AddComponent<Renderer>().material.mainTexture = picture;
        return o;
    }

    private static FlashAnimScript Flag(string name) {
        FlashAnimScript flag = Shown(name, null).AddComponent<FlashAnimScript>();
        flag.texs = Pictures(name + ".texs", 3);
        flag.tex = new Texture2D { name = name + ".tex" };
        return flag;
    }

    public static Main Load() {
        // Clears the engine's lists and clock from any earlier load, so it must run before the
        // objects are made.
        Engine.LoadScene();
        Main main = new GameObject("Main").AddComponent<Main>();
        main.waitPic = Pictures("waitPic", 2);
        main.bitePic = Pictures("bitePic", 2);
        main.boneBitePic = Pictures("boneBitePic", 3);
        main.boneNum = Pictures("boneNum", 9);
        main.bone = Shown("bone", null);
        // Turning 90° about x maps the local z axis (0,0,1) to (0,-1,0), so a Translate along the
        // bone's own z moves it down.
        main.bone.transform.rotation = Quaternion.Euler(90, 0, 0);
        main.bgWall = Shown("bgWall", null);
        main.panel = Enumerable.Range(1, 9).Select(i => Shown("panel" + i, (Texture)main.boneBitePic[0])).ToArray();
        main.flgStart = Flag("flgStart");
        main.flgEnd = Flag("flgEnd");
        // Each public AudioSource field gets its own object named after the field, so Play records
        // that name, such as bgMusic.
        foreach (var field in typeof(Main).GetFields().Where(f => f.FieldType == typeof(AudioSource))) {
            field.SetValue(main, new GameObject(field.Name).AddComponent<AudioSource>());
        }
        main.bgMusic.Play();
        main.skin = new GUISkin();
        (main.str, main.str1, main.str2, main.str3, main.str5) = ("Time", "", "s", "Total:", "Restart");
        (main.str6, main.str7, main.str10, main.str14, main.str15) = ("Result", "Quit", "Vol", "Bite:", "Done:");
        return main;
    }
}
