using UnityEngine;
using System.Collections;

// The engine's and the scene's part, as the Unity editor would hold them: the objects wired as the
// inspector would, blank placeholders for the prefabs, and the frames that the engine plays.
public class Scene {

    public const float STEP = 0.2f;     // how far the runner and the camera move each frame
    public static readonly Vector2 LEFT_HALF = new Vector2(Screen.width * 0.25f, Screen.height * 0.5f);
    public static readonly Vector2 RIGHT_HALF = new Vector2(Screen.width * 0.75f, Screen.height * 0.5f);

    public Camera camera;
    public RunnerMaster runnerMaster;
    public GameResetter gameResetter;
    public Cylinder cylinder;

    public Scene(GameMode gameMode, int stage, bool tutorial, bool demo) {
        camera = new GameObject("Main Camera").AddComponent<Camera>();
        runnerMaster = new GameObject("RunnerMaster").AddComponent<RunnerMaster>();
        gameResetter = new GameObject("GameResetter").AddComponent<GameResetter>();
        gameResetter.gameMode = gameMode;
        gameResetter.currentStage = stage;
        gameResetter.isTutorial = tutorial;
        gameResetter.demoMode = demo;
        ColorManager.Instance.cubeColor = new Color32(70, 130, 220, 255);

        GameObject cylinderObject = new GameObject("Cylinder");
        cylinderObject.transform.position = new Vector3(-12f, 0f, 0f);
        cylinder = cylinderObject.AddComponent<Cylinder>();
        cylinder.runnerMaster = runnerMaster;
        cylinder.gameResetter = gameResetter;
        cylinder.prefabCube = Prefab("Cube", 1f, 1f);
        cylinder.prefabCube.AddComponent<Rigidbody>();
        cylinder.prefabCylinderPart = Prefab("CylinderPart", 4f, 2f);
        cylinder.prefabCylinderGoal = Prefab("CylinderGoal", 4f, 2f);
        cylinder.prefabDiamond = Prefab("Diamond", 0.5f, 0.5f);
        cylinder.prefabTutorialA = new GameObject("TutorialA");
        cylinder.prefabTutorialB = new GameObject("TutorialB");
        cylinder.prefabTutorialC = new GameObject("TutorialC");
        cylinder.alternateMaterials = new Material[] { new Material { name = "AlternateA" }, new Material { name = "AlternateB" } };
        cylinder.auFlip = new GameObject("FlipSound").AddComponent<AudioSource>();
    }

    private static GameObject Prefab(string name, float width, float height) {
        GameObject prefab = new GameObject(name);
        prefab.transform.localScale = new Vector3(width, height, height);
        prefab.AddComponent<MeshRenderer>().material.name = name + "Material";
        return prefab;
    }

    public void Start() {
        cylinder.gameObject.SendMessage("Start");
    }

    // One frame: the runner and the camera move on, the touches are on the screen, Update is sent.
    public void Frame(params Vector2[] touchPositions) {
        runnerMaster.transform.position.x += STEP;
        camera.transform.position.x = runnerMaster.transform.position.x;
        Input.touches = new Touch[touchPositions.Length];
        for (int i = 0; i < touchPositions.Length; i++) {
            Input.touches[i] = new Touch { phase = TouchPhase.Began, position = touchPositions[i] };
        }
        cylinder.gameObject.SendMessage("Update");
        Input.touches = new Touch[0];
    }

    // The active objects that the cylinder made from this prefab.
    public ArrayList Active(GameObject prefab) {
        ArrayList found = new ArrayList();
        for (int i = 0; i < cylinder.transform.childCount; i++) {
            GameObject child = cylinder.transform.GetChild(i).gameObject;
            if (child && child.activeSelf && child.name == prefab.name + "(Clone)") {
                found.Add(child);
            }
        }
        return found;
    }
}
