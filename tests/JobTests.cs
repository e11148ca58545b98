/*
 * xUnit tests that drive the example Scene frame by frame and check what Cylinder places, removes,
 * paints and rotates, and how PlayerProfile keeps its file. The constructor points the data folder
 * at a new temporary directory for each test. Dispose ends the last scene, destroys the profile
 * object and deletes that folder. Tests build scenes through Started, which also sends Start, and
 * read results through Scene.Active and the helpers X, Layout and PartsX.
 */
using UnityEngine;
using System;
using System.Collections;
using System.IO;
using Xunit;

// The engine's stand-in is one world a process: the tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

// One test a job, through the example's scene.
public class JobTests : IDisposable {

    private Scene scene;

    public JobTests() {
        // This is set before any scene or profile exists, so everything a test saves lands in its
        // own folder.
        Application.persistentDataPath = Directory.CreateTempSubdirectory().FullName;
    }

    public void Dispose() {
        // Started(null) only removes the old camera and clears the scene field; the other objects
        // of earlier scenes stay in the world.
        Started(null);
        // A destroyed profile no longer counts as alive, so the next PlayerProfile.Instance looks
        // for or makes another one.
        UnityEngine.Object.Destroy(PlayerProfile.Instance.gameObject);
        Directory.Delete(Application.persistentDataPath, true);
    }

    // The old scene's camera goes, so that Camera.main is the new scene's.
    private Scene Started(Scene next) {
        if (scene != null) {
            UnityEngine.Object.Destroy(scene.camera.gameObject);
        }
        scene = next;
        if (scene != null) {
            scene.Start();
        }
        return scene;
    }

    private void Frames(int count) {
        for (int i = 0; i < count; i++) {
            // Frame with no arguments leaves no touches, so the runner and the camera just advance
            // by STEP.
            scene.Frame();
        }
    }

    private static float X(object go) {
        return ((GameObject)go).transform.position.x;
    }

    /// <summary>
    /// Positions are joined in child order, so equal strings mean the same objects at the same
    /// places in the same order.
    /// </summary>
    private static string Layout(Scene scene) {
        string layout = "";
        foreach (GameObject go in scene.Active(scene.cylinder.prefabCube)) {
            layout += go.transform.position.x + "," + go.transform.position.y + " ";
        }
        foreach (GameObject go in scene.Active(scene.cylinder.prefabDiamond)) {
            layout += "diamond " + go.transform.position.x + "," + go.transform.position.y;
        }
        return layout;
    }

    private static float[] PartsX(Scene scene) {
        ArrayList parts = scene.Active(scene.cylinder.prefabCylinderPart);
        float[] xs = new float[parts.Count];
        for (int i = 0; i < xs.Length; i++) {
            xs[i] = X(parts[i]);
        }
        // The xs are sorted so that callers can check the spacing whatever the child order.
        Array.Sort(xs);
        return xs;
    }

    [Fact]
    public void EndlessStartMakesCubesAheadOnBothSides() {
        Started(new Scene(GameMode.Endless, 0, false, false));
        ArrayList cubes = scene.Active(scene.cylinder.prefabCube);
        bool top = false;
        bool bottom = false;
        float farthest = 0f;
        foreach (GameObject cube in cubes) {
            Vector3 p = cube.transform.position;
            Assert.True(p.x > 0f);
            top |= p.y > 0f;
            bottom |= p.y < 0f;
            farthest = Math.Max(farthest, p.x);
            bool wall = false;
            foreach (GameObject other in cubes) {
                // The product of the two ys is positive only when both cubes are above the axis or
                // both are below it; such same-x pairs count as walls and must weigh
                // BODY_MASS_WALL, every other cube 1.
                wall |= other != cube && X(other) == p.x && other.transform.position.y * p.y > 0f;
            }
            Assert.Equal(wall ? Defs.BODY_MASS_WALL : 1f, cube.GetComponent<Rigidbody>().mass);
        }
        Assert.True(top && bottom);
        // Cubes must reach beyond FIRST_CUBE_DISTANCE, not just start there.
        Assert.True(farthest > Defs.FIRST_CUBE_DISTANCE);
        float[] parts = PartsX(scene);
        for (int i = 1; i < parts.Length; i++) {
            // Parts sit end to end, 4 units apart, matching the CylinderPart prefab's width of 4.
            Assert.Equal(parts[i - 1] + 4f, parts[i]);
        }
    }

    [Fact]
    public void EndlessRunDropsPassedCubesAndMakesNewOnes() {
        Started(new Scene(GameMode.Endless, 0, false, false));
        float farthestBefore = 0f;
        foreach (GameObject cube in scene.Active(scene.cylinder.prefabCube)) {
            farthestBefore = Math.Max(farthestBefore, X(cube));
        }
        // The runner starts at 0 and moves STEP per frame, so this ends about 20 units past the
        // farthest starting cube; for example, a farthest cube at 30 gives (30 + 20) / 0.2, about
        // 250 frames.
        Frames((int)((farthestBefore + 20f) / Scene.STEP));
        float runner = scene.runnerMaster.transform.position.x;
        float farthest = 0f;
        foreach (GameObject cube in scene.Active(scene.cylinder.prefabCube)) {
            // No active cube may be 13 or more units behind the runner, and new cubes must lie
            // beyond the old farthest one.
            Assert.True(X(cube) > runner - 13f);
            farthest = Math.Max(farthest, X(cube));
        }
        Assert.True(farthest > farthestBefore);
        float[] parts = PartsX(scene);
        Assert.True(parts[0] > runner - 15f);
        // The parts left must still form an unbroken 4-unit run whose oldest part is within 15
        // units behind the runner.
        Assert.Equal(parts[0] + 4f * (parts.Length - 1), parts[parts.Length - 1]);
    }

    [Fact]
    public void StageIsTheSameEveryTimeEndsAtItsGoalAndHidesCollectedDiamonds() {
        // Stage 5 built twice must give the same layout, so a stage does not change from run to
        // run.
        string first = Layout(Started(new Scene(GameMode.Stage, 5, false, false)));
        Assert.Contains("diamond", first);
        Assert.Equal(first, Layout(Started(new Scene(GameMode.Stage, 5, false, false))));
        Frames(300);
        // the first part boundary at or past the level's length, 15 + 50 + 5 * 10
        GameObject goal = (GameObject)Assert.Single(scene.Active(scene.cylinder.prefabCylinderGoal));
        // Part boundaries fall at -12 plus multiples of 4, since the cylinder starts at -12; the
        // first that is not below 115 is -12 + 32 × 4 = 116.
        Assert.Equal(116f, goal.transform.position.x);
        foreach (GameObject cube in scene.Active(scene.cylinder.prefabCube)) {
            // Every cube must therefore lie below 106.
            Assert.True(X(cube) < 116f - Defs.GOAL_DISTANCE_TO_LAST_BOX);
        }
        // Marking diamond 1 of stage 5 as collected must hide it once the stage is built again;
        // the key has the form that GameResetter.IsDiamondCollected reads.
        PlayerProfile.Instance.plist["diamondCollected_5_1"] = true;
        Assert.DoesNotContain("diamond", Layout(Started(new Scene(GameMode.Stage, 5, false, false))));
    }

    [Fact]
    public void TutorialPlacesItsTriggersAndFlipsOnlyAtItsFlipStep() {
        Started(new Scene(GameMode.Endless, 0, true, false));
        // After Start the test calls Reset(true) and expects one of each tutorial trigger and
        // exactly seven cubes.
        scene.cylinder.Reset(true);
        Cylinder cylinder = scene.cylinder;
        Assert.Single(scene.Active(cylinder.prefabTutorialA));
        Assert.Single(scene.Active(cylinder.prefabTutorialB));
        Assert.Single(scene.Active(cylinder.prefabTutorialC));
        Assert.Equal(7, scene.Active(cylinder.prefabCube).Count);
        // Outside the Flip step the rotation stays at 90 after 15 frames; in that step it reaches
        // 270, the step returns to None and mustResetFootSteps is set.
        cylinder.Flip();
        Frames(15);
        Assert.Equal(90f, cylinder.transform.rotation.eulerAngles.y);
        scene.gameResetter.tutorialStep = TutorialStep.Flip;
        cylinder.Flip();
        Frames(15);
        Assert.Equal(270f, cylinder.transform.rotation.eulerAngles.y);
        Assert.Equal(TutorialStep.None, scene.gameResetter.tutorialStep);
        Assert.True(scene.gameResetter.mustResetFootSteps);
    }

    /// <summary>
    /// This starts the scene, sends one frame carrying the touch and then 15 empty frames, and
    /// returns the cylinder's y angle.
    /// </summary>
    private float RotationAfterTouch(Scene next, Vector2 touch) {
        Started(next);
        scene.Frame(touch);
        Frames(15);
        return scene.cylinder.transform.rotation.eulerAngles.y;
    }

    [Fact]
    public void LeftTouchFlipsTheCylinder() {
        // The resting angle is 90; a left-half touch turns it to 270 and plays the flip sound,
        // while a right-half touch, demo mode or game over leave it at 90.
        Assert.Equal(270f, RotationAfterTouch(new Scene(GameMode.Endless, 0, false, false), Scene.LEFT_HALF));
        Assert.True(scene.cylinder.auFlip.isPlaying);
        Assert.Equal(90f, RotationAfterTouch(new Scene(GameMode.Endless, 0, false, false), Scene.RIGHT_HALF));
        Assert.False(scene.cylinder.auFlip.isPlaying);
        Assert.Equal(90f, RotationAfterTouch(new Scene(GameMode.Endless, 0, false, true), Scene.LEFT_HALF));
        Scene over = new Scene(GameMode.Endless, 0, false, false);
        over.gameResetter.gameOver = true;
        Assert.Equal(90f, RotationAfterTouch(over, Scene.LEFT_HALF));
    }

    private void AssertPainted(Color color) {
        foreach (GameObject go in scene.Active(scene.cylinder.prefabCube)) {
            // Color compares four float channels, so a Color32 argument arrives with each byte
            // divided by 255.
            Assert.Equal(color, go.GetComponent<MeshRenderer>().material.color);
        }
        foreach (GameObject go in scene.Active(scene.cylinder.prefabCylinderPart)) {
            Assert.Equal(color, go.GetComponent<MeshRenderer>().material.color);
        }
    }

    [Fact]
    public void CubesTakeTheColourAndTheAlternateMaterialsInTurn() {
        Started(new Scene(GameMode.Endless, 0, false, false));
        // At start every cube and part carries the ColorManager colour, and across the cubes each
        // alternate material is used at least once.
        AssertPainted(ColorManager.Instance.GetCubeColor());
        ArrayList used = new ArrayList();
        foreach (GameObject cube in scene.Active(scene.cylinder.prefabCube)) {
            Material material = cube.GetComponent<MeshRenderer>().material;
            Assert.Contains(material, scene.cylinder.alternateMaterials);
            if (!used.Contains(material)) {
                used.Add(material);
            }
        }
        Assert.Equal(scene.cylinder.alternateMaterials.Length, used.Count);

        Color32 newColor = new Color32(10, 200, 30, 255);
        ColorManager.Instance.cubeColor = newColor;
        // With the flag set and a new colour, one frame repaints the cubes and parts and leaves
        // the flag set, and the next frame clears it.
        scene.gameResetter.colorWasReset = true;
        scene.Frame();
        AssertPainted(newColor);
        Assert.True(scene.gameResetter.colorWasReset);
        scene.Frame();
        Assert.False(scene.gameResetter.colorWasReset);
    }

    private static PlayerProfile Awoken() {
        // AddComponent runs Awake at once, and these tests expect a fresh profile to reflect the
        // file saved so far.
        return new GameObject("PlayerProfile").AddComponent<PlayerProfile>();
    }

    [Fact]
    public void ProfileIsKeptInItsFile() {
        PlayerProfile profile = Awoken();
        string path = GameEngineStorage.GetAbsoluteExistingStoragePath("playerProfile_v1.plist");
        // Creating the profile alone already leaves its file on disk, since the path is not null
        // before any Save.
        Assert.NotNull(path);
        Assert.Empty(profile.plist);
        profile.plist["music"] = false;
        profile.Save();
        Assert.Equal(false, Awoken().plist["music"]);

        GameEnginePropertyList other = new GameEnginePropertyList();
        other["music"] = true;
        // A file written with another key fails to load, so the next profile starts empty.
        other.SaveToFile(path, "ANOTHER_KEY");
        Assert.Empty(Awoken().plist);

        profile = Awoken();
        profile.plist["level"] = 3;
        // A pause with false does not save, while a pause with true and a quit both do.
        profile.gameObject.SendMessage("OnApplicationPause", false);
        Assert.False(Awoken().plist.ContainsKey("level"));
        profile.gameObject.SendMessage("OnApplicationPause", true);
        Assert.Equal(3, Awoken().plist["level"]);
        profile.plist["level"] = 4;
        profile.gameObject.SendMessage("OnApplicationQuit");
        Assert.Equal(4, Awoken().plist["level"]);
    }
}
