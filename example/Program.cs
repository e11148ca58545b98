/*
 * Runs the game without the editor from the command line. It parses a mode and options, builds a
 * Scene and sends Start. It then plays the asked number of frames, touching the left half of the
 * screen on each --flip-at frame and the right half on each --tap-at frame. Afterwards it sends
 * pause and quit to the player profile. It prints the runner, the spawned objects, the cylinder's
 * rotation and the profile path once after Start and once at the end.
 */
using UnityEngine;
using System;
using System.Collections;

// Plays the engine and the scene for the game's scripts: see README.md.
public static class Program {

    private const string USAGE = "usage: dotnet run --project example -- endless | stage N | tutorial [--demo] [--frames N] [--flip-at F] [--tap-at F] [--data DIR]";

    public static int Main(string[] args) {
        GameMode gameMode = GameMode.Endless;
        int stage = 0;
        bool tutorial = false;
        bool demo = false;
        int frames = 0;
        ArrayList flips = new ArrayList();
        ArrayList taps = new ArrayList();
        int i = 0;
        // No arguments at all is a usage error; ok stays true only while each argument so far has
        // parsed, and the loop below stops at the first one that fails.
        bool ok = args.Length > 0;
        if (ok && args[0] == "stage") {
            gameMode = GameMode.Stage;
            // The stage number must parse as an int, so options start at index 2; in "stage 3
            // --frames 10", stage is 3 and --frames is read next.
            ok = args.Length > 1 && int.TryParse(args[1], out stage);
            i = 2;
        } else if (ok) {
            tutorial = args[0] == "tutorial";
            ok = tutorial || args[0] == "endless";
            i = 1;
        }
        for (; ok && i < args.Length; i++) {
            int value = 0;
            // hasValue peeks at the following argument, and the i++ at the end of the body skips
            // it, so "--frames 10" uses two entries.
            bool hasValue = i + 1 < args.Length && int.TryParse(args[i + 1], out value);
            switch (args[i]) {
                case "--demo":
                    demo = true;
                    // continue bypasses that extra i++, because --demo takes no value.
                    continue;
                case "--data":
                    ok = i + 1 < args.Length;
                    if (ok) {
                        Application.persistentDataPath = args[i + 1];
                    }
                    break;
                case "--frames":
                    ok = hasValue;
                    // A missing number stores 0, but ok is then false and the run ends with the
                    // usage text.
                    frames = value;
                    break;
                case "--flip-at":
                    ok = hasValue;
                    flips.Add(value);
                    break;
                case "--tap-at":
                    ok = hasValue;
                    taps.Add(value);
                    break;
                default:
                    ok = false;
                    break;
            }
            i++;
        }
        if (!ok) {
            Console.Error.WriteLine(USAGE);
            return 2;
        }

        PlayerProfile profile = PlayerProfile.Instance;
        Scene scene = new Scene(gameMode, stage, tutorial, demo);
        scene.Start();
        Print(scene, "after Start");
        for (int frame = 1; frame <= frames; frame++) {
            ArrayList touches = new ArrayList();
            // Frames count from 1; a frame listed twice still gets one touch, and a frame in both
            // lists gets two, left then right.
            if (flips.Contains(frame)) {
                touches.Add(Scene.LEFT_HALF);
            }
            if (taps.Contains(frame)) {
                touches.Add(Scene.RIGHT_HALF);
            }
            scene.Frame((Vector2[])touches.ToArray(typeof(Vector2)));
        }
        // The tests find the profile saved after a pause with true and after a quit.
        profile.gameObject.SendMessage("OnApplicationPause", true);
        profile.gameObject.SendMessage("OnApplicationQuit");
        Print(scene, "after " + frames + " frames");
        return 0;
    }

    private static void Print(Scene scene, string when) {
        Cylinder cylinder = scene.cylinder;
        Console.WriteLine("== " + when + ": runner at x " + scene.runnerMaster.transform.position.x.ToString("0.0"));
        Console.WriteLine("mode " + scene.gameResetter.gameMode + (scene.gameResetter.gameMode == GameMode.Stage ? " stage " + scene.gameResetter.currentStage : "") + (scene.gameResetter.isTutorial ? " tutorial" : "") + (scene.gameResetter.demoMode ? " demo" : ""));
        // Active returns only the active children of the cylinder that were cloned from the given
        // prefab, so inactive ones are not printed.
        foreach (GameObject cube in scene.Active(cylinder.prefabCube)) {
            Console.WriteLine("cube x " + X(cube) + " " + Side(cube) + " mass " + cube.GetComponent<Rigidbody>().mass + " material " + cube.GetComponent<MeshRenderer>().material.name);
        }
        foreach (GameObject diamond in scene.Active(cylinder.prefabDiamond)) {
            Console.WriteLine("diamond x " + X(diamond) + " " + Side(diamond));
        }
        foreach (GameObject goal in scene.Active(cylinder.prefabCylinderGoal)) {
            Console.WriteLine("goal x " + X(goal));
        }
        foreach (GameObject prefab in new GameObject[] { cylinder.prefabTutorialA, cylinder.prefabTutorialB, cylinder.prefabTutorialC }) {
            foreach (GameObject trigger in scene.Active(prefab)) {
                Console.WriteLine(prefab.name + " x " + X(trigger));
            }
        }
        Console.WriteLine("cylinder rotation " + cylinder.transform.rotation.eulerAngles.y + ", flip sound " + (cylinder.auFlip.isPlaying ? "played" : "not played"));
        // The path is null, and so prints as empty, while no profile file exists.
        Console.WriteLine("profile " + GameEngineStorage.GetAbsoluteExistingStoragePath("playerProfile_v1.plist"));
    }

    private static string X(GameObject go) {
        return go.transform.position.x.ToString("0.00");
    }

    private static string Side(GameObject go) {
        return go.transform.position.y > 0f ? "top" : "bottom";
    }
}
