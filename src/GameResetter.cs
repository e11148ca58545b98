/*
 * Per-run mode and progress flags, shared through public fields; it answers diamond queries from
 * the player profile.
 */
using UnityEngine;

public class GameResetter : MonoBehaviour {

    public GameMode gameMode;
    public bool demoMode;
    public bool isTutorial;
    public int currentStage;
    public static int score;
    public int actualDiamondIndex;
    public bool colorWasReset;
    public int colorResetsDone;
    public bool gameOver;
    public TutorialStep tutorialStep;
    public bool mustResetFootSteps;

    public bool IsDiamondCollected(int index) {
        object collected;
        // For stage 5, diamond 1 the key is diamondCollected_5_1; only a stored boolean true
        // counts.
        return PlayerProfile.Instance.plist.TryGetValue("diamondCollected_" + currentStage + "_" + index, out collected) && collected is true;
    }
}
