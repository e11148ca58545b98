/*
 * Generates and recycles the obstacle course around a flippable runner track. Pooled cubes become
 * single blocks or three-high walls above or below the cylinder, cylinder segments are leapfrogged
 * forward, and one pooled diamond is placed as a pickup. Start builds the pools and calls Reset,
 * which seeds the fixed random source, clears state and lays out the first sequences. Each frame
 * Update reads flip taps, animates the 180-degree flip, recycles off-screen segments and cubes,
 * and calls AddCubeSequence when the rightmost cube nears the screen. All generators advance one
 * shared cursor, createPositionX, and share the side and spacing flags below.
 */
using UnityEngine;
using System;
using System.Collections;

public class Cylinder : MonoBehaviour {

    /// <summary>
    /// AddSpacingAfterSequence gives Wall a fixed gap of 2 and treats every other value the same
    /// way as Any.
    /// </summary>
    private enum ObstacleType { Wall, CreatingSameSide, CreatingDifferentSide, Any };

    /// <summary>
    /// Upper end of the score range, multiplied by Defs.DIFFICULTY_INCREASE_FACTOR, over which the
    /// minimum block-to-wall length of scene sequence 1 is derived in Endless mode.
    /// </summary>
    private const float MIN_SEQUENCE_LENGTH_SCORE_RANGE = 600f;
    /// <summary>
    /// Fixed cube pool size; once all 50 are active, ActivateCube places nothing until
    /// CheckDeactivation frees some, while the cursor still advances.
    /// </summary>
    private const int CNT_CUBES = 50;
    /// <summary>
    /// With a single pooled diamond, a new diamond can only be placed after the previous one has
    /// been deactivated.
    /// </summary>
    private const int CNT_DIAMONDS = 1;
    /// <summary>
    /// Number of cylinder segments kept in the ring that RepositionCylinderParts cycles from left
    /// to right.
    /// </summary>
    private const int CNT_CYLINDER_PARTS = 18;
    
    /// <summary>
    /// Vertical gap added to cubeWidth for each stacked cube of a wall in AddWallAt.
    /// </summary>
    private const float MIN_DISTANCE_BETWEEN_CUBES = 0.2f;
    /// <summary>
    /// Y euler angles of the two track sides; a flip is a 180-degree turn from one to the other.
    /// </summary>
    private const float TARGET_ROTATION_NORMAL = 90f;
    private const float TARGET_ROTATION_FLIPPED = 270f;
    /// <summary>
    /// Serves both as the reposition interval in frames and as the warm-up period before
    /// deactivation and sequence checks start.
    /// </summary>
    private const int REPOSITION_TICKS_SKIP = 5;
    /// <summary>
    /// Sequence creation is checked only on every ninth frame after the warm-up.
    /// </summary>
    private const int SEQUENCE_CREATION_SKIPS = 9;
    /// <summary>
    /// Number of pooled cubes CheckDeactivation examines per frame.
    /// </summary>
    private const int DEACTIVATION_CHECK_SKIPS = 3;
    /// <summary>
    /// Spacing between tutorial steps and the end value of the landing spacing in AddJumpOvers.
    /// </summary>
    private const float MIN_LANDING_SPACING = 2.5f;

    /// <summary>
    /// cubePool, cubePoolRenderer and cubePoolBody are parallel lists filled together in
    /// InstantiateCubes, so one index names the same cube in all three; GetInactiveCube returns
    /// that index for the Rigidbody lookup.
    /// </summary>
    private ArrayList cubePool = new ArrayList();
    private ArrayList cubePoolRenderer = new ArrayList();
    private ArrayList cubePoolBody = new ArrayList();
    private ArrayList diamondPool = new ArrayList();
    /// <summary>
    /// Ring of segment objects whose leftmost and rightmost entries are tracked by
    /// leftestCylinderPartIndex and rightestCylinderPartIndex.
    /// </summary>
    private ArrayList cylinderPartPool = new ArrayList();

    /// <summary>
    /// Set by Flip and cleared by RotateStep once rotationDone reaches 180 degrees.
    /// </summary>
    private bool needRotate;
    private float rotationDone;
    /// <summary>
    /// Side of the last jump-over cube, read by AddWallSequence to pull a same-side wall group
    /// closer.
    /// </summary>
    private bool lastCubeOfJumpOverWasTop;
    /// <summary>
    /// True only while AddWallAt runs, so ActivateCube gives wall cubes Defs.BODY_MASS_WALL instead
    /// of mass 1.
    /// </summary>
    private bool justCreatingWall;
    /// <summary>
    /// Side used by every ActivateCube call: true keeps a positive y above the cylinder, false
    /// mirrors y below it.
    /// </summary>
    private bool creatingTopCubes;
    private bool lastCreatingTopCubes;
    /// <summary>
    /// Cursor value before the last spacing was added; AddJumpOvers uses it as the left limit for
    /// decoy cubes.
    /// </summary>
    private float spacingStartXAfterLastSequence;
	public GameObject prefabCube;
    public GameObject prefabCylinderPart;
    public GameObject prefabCylinderGoal;
    public GameObject prefabDiamond;
    public RunnerMaster runnerMaster;
    public GameResetter gameResetter;

    /// <summary>
    /// Size of the last gap from AddSpacingAfterSequence, which scene sequence 2 may partly take
    /// back.
    /// </summary>
    private float lastAddedSpacing;
    private int jumpOversInARow;
    private int wallSequencesInRow;
    private int diamondsCreated;
    /// <summary>
    /// Set when a cube would pass lastAllowedCubeX in Stage mode; AddCubeSequence then creates
    /// nothing until Reset clears it.
    /// </summary>
    private bool sealedCubes;
    private bool lastNonFakeCubeWasTop;
    private int cntSequencesCreated;
    /// <summary>
    /// Shared deterministic random source, reseeded on each Reset.
    /// </summary>
    private GameEngineFixedRandom FixedRandom;
    private float cubeWidth;
    private float cylinderPartWidth;
    private float cylinderPartHeight;
    private bool isFlipped;
    private float targetRotation;
    /// <summary>
    /// X where the next obstacle is placed; every generator reads and advances it.
    /// </summary>
    private float createPositionX;
    /// <summary>
    /// Frames since the last Reset, used to throttle repositioning, deactivation and sequence
    /// creation.
    /// </summary>
    private int ticksAfterReset;
    /// <summary>
    /// True while AddJumpOvers places decoys, so ActivateCube leaves the non-fake tracking fields
    /// alone.
    /// </summary>
    private bool creatingFakes;
    private bool allowChangeMaterial;
    private float lastNonFakeCreatedX;
    private int leftestCylinderPartIndex;
    private int rightestCylinderPartIndex;
    /// <summary>
    /// Round-robin cursor into cubePool for CheckDeactivation.
    /// </summary>
    private int deactivateIndex;
    /// <summary>
    /// X of the segment slot at or past the stage length; the goal part is placed when segment
    /// layout reaches it.
    /// </summary>
    private float goalCylinderPartPosX;
    private bool lastAddedWallSequence;
    private bool wasLastWallOfWallSequenceTop;
    /// <summary>
    /// X and side of the last decoy wall, used by AddWallSequence to keep an opposite-side wall at
    /// least Defs.MIN_JUMP_DISTANCE away.
    /// </summary>
    private float lastFakeWallPositionX;
    private bool lastFakeWallWasTop;
    /// <summary>
    /// X of the last placed diamond; new diamonds need a cursor more than 25 units beyond it.
    /// </summary>
    private float lastDiamondX;
    private float lastCreatedCubeX;
    private float levelLength;
    private bool goalWasSet;
    private GameObject goalPart;
    /// <summary>
    /// Segment hidden by ChangeExistingCylinderPartToGoal, reactivated by Reset.
    /// </summary>
    private GameObject exchangedCylinderPart;
    /// <summary>
    /// Stage-mode limit computed as goal x minus Defs.GOAL_DISTANCE_TO_LAST_BOX; ActivateCube
    /// refuses cubes at or beyond it.
    /// </summary>
    private float lastAllowedCubeX;

    public GameObject prefabTutorialA;
    public GameObject prefabTutorialB;
    public GameObject prefabTutorialC;
    private GameObject tutorialTriggerA;
    private GameObject tutorialTriggerB;
    private GameObject tutorialTriggerC;
    
    public Material[] alternateMaterials;
    private int currentMaterialIndex;
    /// <summary>
    /// Rightmost non-wall-seeded active cube, watched by CheckSequenceCreation to decide when to
    /// generate more.
    /// </summary>
    private GameObject lastActivatedCube;

    private static Vector3 scaleDiamondTop = new Vector3(Defs.SCALE_DIAMOND, Defs.SCALE_DIAMOND, Defs.SCALE_DIAMOND);
    /// <summary>
    /// The negative y scale mirrors the diamond mesh for the bottom side of the track.
    /// </summary>
    private static Vector3 scaleDiamondBottom = new Vector3(Defs.SCALE_DIAMOND, -Defs.SCALE_DIAMOND, Defs.SCALE_DIAMOND);

	public AudioSource auFlip;

	/// <summary>
	/// Pools must exist before CalculateExtents reads their first entries, and the widths must be
	/// known before Reset places anything, since all spacing is built from cubeWidth and
	/// cylinderPartWidth.
	/// </summary>
	private void Start () {
        FixedRandom = GameEngineFixedRandom.Instance;
		InstantiateCubes();
        InstantiateDiamonds();
        InstantiateCylinderParts();
        InstantiateGoalPart();
        CalculateExtents();
        Reset(gameResetter.isTutorial);
	}
    /// <summary>
    /// The goal segment is made once and stays hidden until segment layout reaches
    /// goalCylinderPartPosX.
    /// </summary>
    private void InstantiateGoalPart() {
        goalPart = Instantiate(prefabCylinderGoal);
        goalPart.transform.SetParent(gameObject.transform);
        goalPart.SetActive(false);
    }
    private void ResetGoalPart() {
        goalPart.SetActive(false);
    }
    /// <summary>
    /// Bounds.extents is half the world-space size, so doubling gives the full width; an extents.x
    /// of 0.5 gives a cubeWidth of 1. The first pool entries stand for every pooled object of the
    /// same prefab.
    /// </summary>
    private void CalculateExtents() {
        GameObject cube = (GameObject)cubePool[0];
        if(cube != null) {
            MeshRenderer r = cube.GetComponent<MeshRenderer>();
            if(r != null) {
                cubeWidth = r.bounds.extents.x * 2f;
            }
        }
        GameObject cyl = (GameObject)cylinderPartPool[0];
        if (cyl) {
            MeshRenderer r = cyl.GetComponent<MeshRenderer>();
            if(r != null) {
                cylinderPartWidth = r.bounds.extents.x * 2f;
                cylinderPartHeight = r.bounds.extents.y * 2f;
            }
        }
    }
    /// <summary>
    /// Lays all segments out to the right of the cylinder's x, one width apart. In Stage play the
    /// first slot whose preceding x has reached goalCylinderPartPosX gets the goal part, and later
    /// segments move one width further. With width 2, start x 0 and goal x 6: segments at 2, 4, 6,
    /// the goal at 8, the next segment at 10.
    /// </summary>
    private void PositionCylinderParts() {
        Vector3 currentPos = gameObject.transform.position;
        for (int i = 0; i < CNT_CYLINDER_PARTS; i++) {
            if (gameResetter.gameMode == GameMode.Stage && !gameResetter.demoMode && !gameResetter.isTutorial && currentPos.x >= goalCylinderPartPosX && !goalWasSet) {
                currentPos.x += cylinderPartWidth;
                goalPart.transform.position = currentPos;
                goalPart.SetActive(true);
                currentPos.x += cylinderPartWidth;
                goalWasSet = true;
            }
            else {
                currentPos.x += cylinderPartWidth;
            }
            GameObject cylPart = (GameObject)cylinderPartPool[i];
            cylPart.transform.position = currentPos;
        }
        // After a fresh layout the pool order matches left-to-right order, so the ring indices
        // restart at both ends.
        leftestCylinderPartIndex = 0;
        rightestCylinderPartIndex = CNT_CYLINDER_PARTS - 1;
    }
    /// <summary>
    /// Every fifth frame after the warm-up, once the leftmost segment is no longer rendered by any
    /// camera, it is moved one width past the rightmost. With width 2 and the rightmost at x 44, it
    /// lands at 46 and both ring indices step forward, wrapping 17 back to 0.
    /// </summary>
    private void RepositionCylinderParts() {
        if (ticksAfterReset < REPOSITION_TICKS_SKIP) {
            return;
        }
        if (ticksAfterReset % REPOSITION_TICKS_SKIP != 0) {
            return;
        }
        GameObject leftestGO = (GameObject)cylinderPartPool[leftestCylinderPartIndex];
        MeshRenderer leftestRenderer = leftestGO.GetComponent<MeshRenderer>();
        if (!leftestRenderer.isVisible) {
            GameObject rightestGO = (GameObject)cylinderPartPool[rightestCylinderPartIndex];
            Vector3 newPos = rightestGO.transform.position;
            newPos.x += cylinderPartWidth;
            // If the goal slot is reached, the goal part takes newPos and the recycled segment
            // shifts one width further right.
            if (gameResetter.gameMode == GameMode.Stage && !gameResetter.demoMode && !gameResetter.isTutorial && newPos.x >= goalCylinderPartPosX && !goalWasSet) {
                goalPart.transform.position = newPos;
                goalPart.SetActive(true);
                newPos.x += cylinderPartWidth;
                goalWasSet = true;
            }
            leftestGO.transform.position = newPos;
            leftestCylinderPartIndex++;
            if (leftestCylinderPartIndex >= CNT_CYLINDER_PARTS) {
                leftestCylinderPartIndex = 0;
            }
            rightestCylinderPartIndex++;
            if (rightestCylinderPartIndex >= CNT_CYLINDER_PARTS) {
                rightestCylinderPartIndex = 0;
            }
        }
    }
    /// <summary>
    /// Hides the first segment in pool order whose x is at or past the goal x and shows the goal
    /// part in its place; that segment is remembered so Reset can show it again.
    /// </summary>
    private void ChangeExistingCylinderPartToGoal() {
        GameObject goalPartToChange = null;
        int poolCount = cylinderPartPool.Count;
        for (int i = 0; i < poolCount; i++) {
            GameObject cylPart = (GameObject)cylinderPartPool[i];
            float posx = cylPart.transform.position.x;
            if (posx >= goalCylinderPartPosX) {
                goalPartToChange = cylPart;
                break;
            }
        }
        if(goalPartToChange != null) {
            exchangedCylinderPart = goalPartToChange;
            goalPartToChange.SetActive(false);
            goalPart.SetActive(true);
            goalPart.transform.position = goalPartToChange.transform.position;
            goalWasSet = true;
        }
    }
    /// <summary>
    /// Each cube's MeshRenderer and Rigidbody are cached at the same index as the cube, and every
    /// cube starts inactive so the pool treats it as free.
    /// </summary>
    private void InstantiateCubes() {
        for (int i = 0; i < CNT_CUBES; i++) {
			GameObject cube = Instantiate(prefabCube);
            cube.transform.SetParent(gameObject.transform);
            cubePool.Add(cube);
            MeshRenderer r = cube.GetComponent<MeshRenderer>();
            cubePoolRenderer.Add(r);
            Rigidbody b = cube.GetComponent<Rigidbody>();
            cubePoolBody.Add(b);
            cube.SetActive(false);
		}
	}

	private void InstantiateDiamonds () {
        for (int i = 0; i < CNT_DIAMONDS; i++) {
            GameObject diamond = Instantiate(prefabDiamond);
            diamond.transform.SetParent(gameObject.transform);
            diamond.SetActive(false);
            diamondPool.Add(diamond);
        }
    }
    /// <summary>
    /// Segments stay active; they are only moved, never returned to a pool.
    /// </summary>
    private void InstantiateCylinderParts() {
        for (int i = 0; i < CNT_CYLINDER_PARTS; i++) {
            GameObject cylPart = Instantiate(prefabCylinderPart);
            cylPart.transform.SetParent(gameObject.transform);
            cylinderPartPool.Add(cylPart);
        }
    }
    /// <summary>
    /// Returning every cube to the pool before Reset builds a new course.
    /// </summary>
    private void DeactivateCubes() {
        for (int i = 0; i < CNT_CUBES; i++) {
            GameObject cube = (GameObject)cubePool[i];
            cube.SetActive(false);
        }
    }
    private void DeactivateDiamonds() {
        for (int i = 0; i < CNT_DIAMONDS; i++) {
            GameObject diamond = (GameObject)diamondPool[i];
            diamond.SetActive(false);
        }
    }
    /// <summary>
    /// Five sequences fill the first screen; since cntSequencesCreated starts at 0, the first two
    /// can never be scene sequences.
    /// </summary>
    private void ActivateStartCubes() {
        for (int i = 0; i < 5; i++) {
            AddCubeSequence();
        }
    }
    /// <summary>
    /// Places a single cube at the cursor on the current side and records it as the last created
    /// cube.
    /// </summary>
    private bool CreateCube() {
        return CreateCube(createPositionX);
    }
    private bool CreateCube(float positionX) {
        // Cube centre sits one segment height above the cylinder's y; ActivateCube flips the sign
        // for the bottom side.
        float newPosY = gameObject.transform.position.y + cylinderPartHeight;
        return ActivateCube(new Vector3(positionX, newPosY, 0f), true);
    }
    /// <summary>
    /// Builds two to four wall groups on alternating sides, with occasional extra walls packed into
    /// a group and an optional diamond in a gap. Rotation is forced to normal while placing so the
    /// world positions given to child cubes mean the same on either side, then restored.
    /// </summary>
    private void AddWallSequence() {
        Quaternion originalRotation = transform.rotation;
        SetNormalRotation();
        creatingTopCubes = FixedRandom.RandomBool();
        // If we are not last wall sequence and the wall: sequence will create a wall on 
        // the same side as the last pulsing cube we must make sure that there is enough spave
        if (lastAddedWallSequence == false && creatingTopCubes == lastCubeOfJumpOverWasTop) {
            createPositionX -= 4f;
        }
        int numberOfWalls = FixedRandom.Random(2, 4);
        // Keeps an opposite-side wall at least Defs.MIN_JUMP_DISTANCE from the last decoy wall. If
        // that distance were 5, with the cursor at 20 and the decoy wall at 17, the cursor moves
        // by 5 - 3 to 22.
        if(creatingTopCubes != lastFakeWallWasTop && createPositionX - lastFakeWallPositionX < Defs.MIN_JUMP_DISTANCE) {
            createPositionX = createPositionX + (Defs.MIN_JUMP_DISTANCE - (createPositionX - lastFakeWallPositionX));
        }
        for (int i = 0; i < numberOfWalls; i++) {
            // wand bauen
            AddWallAt(createPositionX);
            // Each pass stops with an 85 percent chance, and there are at most three passes, so
            // one group holds one to four walls.
            for (int j = 0; j < 3; j++) {
                if(FixedRandom.RandomBool(85)) {
                    break;
                }
                // extra wall innerhalb des gleichen walls
                float min = 0f;
                float max = 0f;
                switch (gameResetter.gameMode) {
                    case GameMode.Endless:
                        min = GameEngineMath.ScaleValueInvertedWithSourceClamped(GameResetter.score, 0, 500f * Defs.DIFFICULTY_INCREASE_FACTOR, 1.05f, 0.95f);
                        max = GameEngineMath.ScaleValueInvertedWithSourceClamped(GameResetter.score, 0, 500f * Defs.DIFFICULTY_INCREASE_FACTOR, 0.6f, 0.55f);
                        break;
                    case GameMode.Stage:
                        min = GameEngineMath.ScaleValueInvertedWithSourceClamped(gameResetter.currentStage, 1f, 30f, 1.05f, 0.95f);
                        max = GameEngineMath.ScaleValueInvertedWithSourceClamped(gameResetter.currentStage, 1f, 30f, 0.6f, 0.55f);
                        break;
                }
                // Gap between packed walls: cube width, Defs.MIN_DISTANCE_BETWEEN_BOXES and a
                // random part whose bounds are derived from score in Endless mode or from stage in
                // Stage mode.
                createPositionX += cubeWidth + Defs.MIN_DISTANCE_BETWEEN_BOXES + FixedRandom.Random(max * Defs.RESIZE_FACTOR, min * Defs.RESIZE_FACTOR);
                AddWallAt(createPositionX);
            }
            // spacing zwischen nächstem wand / block
            float min2 = 0f;
            float max2 = 0f;
            switch (gameResetter.gameMode) {
                case GameMode.Endless:
                    min2 = GameEngineMath.ScaleValueInvertedWithSourceClamped(GameResetter.score, 0, 500f * Defs.DIFFICULTY_INCREASE_FACTOR, 3f, 1.75f);
                    max2 = GameEngineMath.ScaleValueInvertedWithSourceClamped(GameResetter.score, 0, 500f * Defs.DIFFICULTY_INCREASE_FACTOR, 4.5f, 4f);
                    break;
                case GameMode.Stage:
                    min2 = GameEngineMath.ScaleValueInvertedWithSourceClamped(gameResetter.currentStage, 1f, 35f, 6f, 1.75f);
                    max2 = GameEngineMath.ScaleValueInvertedWithSourceClamped(gameResetter.currentStage, 1f, 35f, 10f, 4f);
                    break;
            }
            // Distance to the next wall group, with bounds derived from score or stage.
            float distance = cubeWidth + Defs.MIN_DISTANCE_BETWEEN_BOXES + FixedRandom.Random(min2 * Defs.RESIZE_FACTOR, max2 * Defs.RESIZE_FACTOR);
            // Diamanten auf die nächste Wand legen
            if(FixedRandom.RandomBool(20)) {
                // A diamond needs a 20 percent roll and a cursor more than 25 units past the last
                // diamond.
                if (createPositionX > lastDiamondX + 25f) {
                    // Only gaps followed by another wall of this sequence are widened by 5 to make
                    // room for the diamond.
                    if (i != (numberOfWalls - 1)) {
                        distance = distance + 5f;
                    }
                    float distancePercentage = FixedRandom.Random(0.4f, 0.5f);
                    float diamondX = createPositionX + (distance * distancePercentage);

                    // The diamond goes 40 to 50 percent into the gap, and with an 85 percent
                    // chance on the side the next wall will use, since the side flips right after.
                    if (ActivateDiamond(new Vector3(diamondX, 1f, 0f), FixedRandom.RandomBool(85) ? !creatingTopCubes : creatingTopCubes)) {
                        lastDiamondX = diamondX;
                    }

                }
            }

            // Advances past the gap and flips the side so consecutive wall groups alternate
            // between top and bottom.
            createPositionX += distance;
            wasLastWallOfWallSequenceTop = creatingTopCubes;
            lastCreatingTopCubes = creatingTopCubes;
            creatingTopCubes = !creatingTopCubes;
        }
        // Wall sequences end with a fixed gap of 2 rather than the difficulty-based gap.
        AddSpacingAfterSequence(ObstacleType.Wall);
        transform.rotation = originalRotation;
    }
    /// <summary>
    /// Adds one sequence at the cursor: a rare scene sequence if AddSceneSequence produces one,
    /// otherwise a wall sequence or a jump-over sequence, then updates the run counters that bias
    /// the next choice.
    /// </summary>
    private void AddCubeSequence() {
        if(sealedCubes) {
            return;
        }
        bool createdCubesToJump = false;
        bool createdWall = false;

        // Material is chosen per sequence, so all cubes of one sequence share a material.
        ChangeMaterial();
        
        if (!AddSceneSequence() ) {
            // Draws from 0 up to random, with 0 meaning a wall sequence. After three jump-overs in
            // a row the bound drops to 2, after five to 1, so walls come up more often; after six
            // wall sequences it grows to 5, so walls come up less.
            int random = 3;
            if (jumpOversInARow > 2) {
                random--;
            }
            if (jumpOversInARow > 4) {
                random--;
            }
            if (wallSequencesInRow > 4) {
                random += (wallSequencesInRow - 4);
            }
            int r = FixedRandom.Random(0, random);
            switch (r) {
                case 0:
                    AddWallSequence();
                    lastAddedWallSequence = true;
                    createdWall = true;
                    break;
                default:
                    AddJumpOvers();
                    lastAddedWallSequence = false;
                    createdCubesToJump = true;
                    break;
            }
        }
        // A scene sequence sets neither flag, so it resets both run counters.
        if (createdCubesToJump) {
            jumpOversInARow++;
        }
        else {
            jumpOversInARow = 0;
        }
        if (createdWall) {
            wallSequencesInRow++;
        }
        else {
            wallSequencesInRow = 0;
        }
        cntSequencesCreated++;
    }
    /// <summary>
    /// Returns true after building one of two fixed obstacle patterns; this happens only from the
    /// third sequence on and only when the draw from 1 to 75 hits 1 or 2, otherwise nothing is
    /// placed and false is returned.
    /// </summary>
    private bool AddSceneSequence() {
        if (cntSequencesCreated > 1) {
            int r = FixedRandom.Random(1, 75);
            switch (r) {
                case 1:
                    // save original rotation - clear on end of szenario;
                    Quaternion originalRotation = transform.rotation;
                    SetNormalRotation();
                    float lastBlockX = 0f;

                    // Starts on the side opposite the last real cube with an 85 percent chance.
                    creatingTopCubes = FixedRandom.RandomBool(85) ? !lastNonFakeCubeWasTop : lastNonFakeCubeWasTop;
                    int cntObstacles = 1;
                    // One to three leading obstacles, each a 70 percent wall or else a single
                    // cube, separated by random gaps.
                    if(FixedRandom.RandomBool(20)) {
                        cntObstacles++;
                    }
                    if (FixedRandom.RandomBool(20)) {
                        cntObstacles++;
                    }
                    for (int i = 0; i < cntObstacles; i++) {
                        if (FixedRandom.RandomBool(70)) {
                            AddWallAt(createPositionX);
                        } else {
                            CreateCube();
                        }
                        // lastBlockX keeps the x of the last leading obstacle for the
                        // minimum-length check below.
                        lastBlockX = createPositionX;
                        if (i < cntObstacles - 1) {
                            createPositionX += cubeWidth + Defs.MIN_DISTANCE_BETWEEN_BOXES + FixedRandom.Random(0f, 5f);
                        }
                    }

                    float minSpacing = 0f;
                    float maxSpacing = 0f;
                    bool extraBoxes = false;
                    bool extraBoxes2 = false;
                    bool centerBlock = false;
                    float minimumSeqLegth = 0f;
                    switch (gameResetter.gameMode) {
                        case GameMode.Endless:
                            minSpacing = GameEngineMath.ScaleValueInvertedWithSourceClamped(GameResetter.score, 0f, 500f * Defs.DIFFICULTY_INCREASE_FACTOR, 2f, 0f);
                            maxSpacing = GameEngineMath.ScaleValueInvertedWithSourceClamped(GameResetter.score, 0f, 500f * Defs.DIFFICULTY_INCREASE_FACTOR, 8f, 4f);
                            minimumSeqLegth = GameEngineMath.ScaleValueInvertedWithSourceClamped(GameResetter.score, 0f, MIN_SEQUENCE_LENGTH_SCORE_RANGE * Defs.DIFFICULTY_INCREASE_FACTOR, 6f, 4f);
                            if (GameResetter.score > 100) {
                                extraBoxes = true;
                            }
                            if (GameResetter.score > 175) {
                                extraBoxes2 = true;
                            }
                            break;
                        case GameMode.Stage:
                            minSpacing = GameEngineMath.ScaleValueInvertedWithSourceClamped(gameResetter.currentStage, 1f, 40f, 2f, 0f);
                            maxSpacing = GameEngineMath.ScaleValueInvertedWithSourceClamped(gameResetter.currentStage, 1f, 40f, 8f, 4f);
                            minimumSeqLegth = GameEngineMath.ScaleValueInvertedWithSourceClamped(gameResetter.currentStage, 1f, 45f, 6f, 4f);
                            if (gameResetter.currentStage > 15) {
                                extraBoxes = true;
                            }
                            if (gameResetter.currentStage > 20) {
                                extraBoxes2 = true;
                            }
                            break;
                    }
                    // After a difficulty-based gap, the side flips and a landing cube is placed,
                    // optionally followed by a second adjacent cube.
                    createPositionX += FixedRandom.Random(minSpacing, maxSpacing);
                    creatingTopCubes = !creatingTopCubes;
                    CreateCube();
                    // A center block, possible only at higher score or stage, later puts a cube on
                    // the opposite side at the same x as the closing wall.
                    if (extraBoxes2 && FixedRandom.RandomBool(5)) {
                        centerBlock = true;
                    }
                    if(extraBoxes && centerBlock == false && FixedRandom.RandomBool(35)) {
                        createPositionX += cubeWidth + Defs.MIN_DISTANCE_BETWEEN_BOXES;
                        CreateCube();
                    }
                    createPositionX += cubeWidth + Defs.MIN_DISTANCE_BETWEEN_BOXES;
                    if (!centerBlock) {
                        createPositionX += FixedRandom.Random(0f, 1.5f);
                    }
                    
                    // Enforces a minimum distance from the last leading obstacle to the closing
                    // walls. With lastBlockX 30, cursor 33 and a minimum of 6, the cursor moves by
                    // 3 to 36.
                    float widthFromPreviousBlockToWall = createPositionX - lastBlockX;
                    if(widthFromPreviousBlockToWall < minimumSeqLegth) {
                        createPositionX += minimumSeqLegth - widthFromPreviousBlockToWall;
                    }
                    if (centerBlock) {
                        // The side is flipped only around this cube so the closing walls stay on
                        // the landing side.
                        creatingTopCubes = !creatingTopCubes;
                        CreateCube();
                        creatingTopCubes = !creatingTopCubes;
                    }
                    // Two closing walls on the current side, a random gap apart.
                    AddWallAt(createPositionX);
                    createPositionX += cubeWidth + Defs.MIN_DISTANCE_BETWEEN_BOXES + FixedRandom.Random(0f, 5f);
                    AddWallAt(createPositionX);
                    AddSpacingAfterSequence();
                    // Recorded like a wall sequence so the next jump-over sees the closing walls'
                    // side.
                    wasLastWallOfWallSequenceTop = creatingTopCubes;
                    lastCreatingTopCubes = creatingTopCubes;
                    lastAddedWallSequence = true;
                    transform.rotation = originalRotation;
                    return true;
                case 2:
                    // save original rotation - clear on end of szenario;
                    Quaternion originalRotation2 = transform.rotation;
                    SetNormalRotation();
                    // Starts on the same side as the last real cube, switched when the previous
                    // sequence ended in walls.
                    creatingTopCubes = lastNonFakeCubeWasTop;
                    // wenn letzter block eine wand? änderung nötig
                    if (lastAddedWallSequence) {
                        creatingTopCubes = !creatingTopCubes;
                    }
                    float min3 = 0f;
                    float max3 = 0f;
                    bool extraBoxes3 = false;
                    bool extraBoxes4 = false;
                    bool centerBlock2 = false;
                    switch (gameResetter.gameMode) {
                        case GameMode.Endless:
                            min3 = GameEngineMath.ScaleValueInvertedWithSourceClamped(GameResetter.score, 0f, 500f * Defs.DIFFICULTY_INCREASE_FACTOR, 2f, 0f);
                            max3 = GameEngineMath.ScaleValueInvertedWithSourceClamped(GameResetter.score, 0f, 500f * Defs.DIFFICULTY_INCREASE_FACTOR, 8f, 4f);
                            if (GameResetter.score > 100) {
                                extraBoxes3 = true;
                            }
                            if (GameResetter.score > 175) {
                                extraBoxes4 = true;
                            }
                            break;
                        case GameMode.Stage:
                            min3 = GameEngineMath.ScaleValueInvertedWithSourceClamped(gameResetter.currentStage, 1f, 40f, 2f, 0f);
                            max3 = GameEngineMath.ScaleValueInvertedWithSourceClamped(gameResetter.currentStage, 1f, 40f, 8f, 4f);
                            if (gameResetter.currentStage > 15) {
                                extraBoxes3 = true;
                            }
                            if (gameResetter.currentStage > 25) {
                                extraBoxes4 = true;
                            }
                            break;
                    }
                    // Shortens the previous gap to a random 6 to 8 units. With lastAddedSpacing 11
                    // and a draw of 7, the cursor moves back 4.
                    float distanceFromLastSpacing = FixedRandom.Random(6f, 8f);
                    if (lastAddedSpacing > distanceFromLastSpacing) {
                        createPositionX -= lastAddedSpacing - distanceFromLastSpacing;
                    }
                    CreateCube();
                    if (extraBoxes4 && FixedRandom.RandomBool(20)) {
                        centerBlock2 = true;
                    }
                     if(extraBoxes3 && centerBlock2 == false && FixedRandom.RandomBool(35)) {
                        createPositionX += cubeWidth + Defs.MIN_DISTANCE_BETWEEN_BOXES;
                        CreateCube();
                    }
                    createPositionX += cubeWidth + Defs.MIN_DISTANCE_BETWEEN_BOXES;
                    if (!centerBlock2) {
                        createPositionX += FixedRandom.Random(0f, 1.5f);
                    }
                    if (centerBlock2) {
                        creatingTopCubes = !creatingTopCubes;
                        CreateCube();
                        creatingTopCubes = !creatingTopCubes;
                    }
					AddWallAt(createPositionX);
					createPositionX += cubeWidth + Defs.MIN_DISTANCE_BETWEEN_BOXES + FixedRandom.Random(0f, 5f);
					AddWallAt(createPositionX);

                    AddSpacingAfterSequence();
                    wasLastWallOfWallSequenceTop = creatingTopCubes;
                    lastCreatingTopCubes = creatingTopCubes;
                    lastAddedWallSequence = true;
                    transform.rotation = originalRotation2;
                    return true;
            }
        }
        return false;
    }
    /// <summary>
    /// Selects the maximum jump width for the mode chosen by Defs.ALTERNATE_MODE.
    /// </summary>
    private float GetMaxJumpableWidth() {
        if (!Defs.ALTERNATE_MODE) {
            return Defs.MAX_JUMP_DISTANCE;
        } else {
            return Defs.MAX_JUMP_DISTANCE_ALTERNATE;
        }
    }
    /// <summary>
    /// Cycles materials by sequence count: with 3 materials, sequence 4 uses index 1. Without
    /// alternate materials, cubes keep their current material.
    /// </summary>
    private void ChangeMaterial() {
        allowChangeMaterial = alternateMaterials != null && alternateMaterials.Length > 0;
        if (allowChangeMaterial) {
            currentMaterialIndex = cntSequencesCreated % alternateMaterials.Length;
        }
    }

    /// <summary>
    /// Places one to three real cubes to jump onto, optionally a diamond before them, then decoy
    /// cubes or walls on the opposite side between the earlier spacing start and the last real
    /// cube. Real cubes update the non-fake tracking; decoys are marked through creatingFakes.
    /// </summary>
    private void AddJumpOvers() {
        creatingFakes = false;
        // A diamond needs a 30 percent roll and a cursor more than 25 units past the last diamond;
        // the cursor then moves 3 further to leave room.
        bool createDiamonds = FixedRandom.RandomBool(30) && createPositionX > lastDiamondX + 25f;
        if (createDiamonds) {
            createPositionX += 3f;
        }
        // The diamond span runs from the last real cube of an earlier sequence to the first real
        // cube placed here.
        float posXDiamondLeft = lastNonFakeCreatedX;
        float posXDiamondRight = 0f;

        // Decoys may start one cube width plus box distance after the start of the last spacing.
        float lastSpacingShift = spacingStartXAfterLastSequence + cubeWidth + Defs.MIN_DISTANCE_BETWEEN_BOXES;

        Quaternion originalRotation = transform.rotation;
        SetNormalRotation();
        creatingTopCubes = FixedRandom.RandomBool();


        // shifted means this sequence changes side compared with the previous one.
        bool shifted = creatingTopCubes != lastCreatingTopCubes;
        // wand?
        if (lastAddedWallSequence && wasLastWallOfWallSequenceTop == creatingTopCubes) {
            createPositionX -= 4f;
            float min = 0f;
            float max = 0f;
            switch (gameResetter.gameMode) {
                case GameMode.Endless:
                    min = GameEngineMath.ScaleValueInvertedWithSourceClamped(GameResetter.score, 0f, 450f * Defs.DIFFICULTY_INCREASE_FACTOR, 4.5f, 2f);
                    max = GameEngineMath.ScaleValueInvertedWithSourceClamped(GameResetter.score, 0f, 450f * Defs.DIFFICULTY_INCREASE_FACTOR, 6f, 3.15f);
                    break;
                case GameMode.Stage:
                    min = GameEngineMath.ScaleValueInvertedWithSourceClamped(gameResetter.currentStage, 1f, 35f, 4.5f, 2f);
                    max = GameEngineMath.ScaleValueInvertedWithSourceClamped(gameResetter.currentStage, 1f, 35f, 6f, 3.15f);
                    break;
            }
            float extraWindow = FixedRandom.Random(min, max);
            lastSpacingShift += extraWindow;
        }

        float maxJumpableWidth = GetMaxJumpableWidth();

        // Three real cubes are possible only at score above 100 or stage 25 and up, and then only
        // on a 5 percent roll.
        int maxJumps = 0;
        switch (gameResetter.gameMode) {
            case GameMode.Endless:
                maxJumps = GameResetter.score > 100 && FixedRandom.RandomBool(5) ? 3 : 2;
                break;
            case GameMode.Stage:
                maxJumps = gameResetter.currentStage >= 25 && FixedRandom.RandomBool(5) ? 3 : 2;
                break;
        }
        int cntJump = FixedRandom.Random(1, maxJumps);

        float lastJumpCubeX = Defs.UNDEFINED_POS_X;
        switch (cntJump) {
            case 1:
                CreateCube();
                posXDiamondRight = lastCreatedCubeX;
                lastJumpCubeX = lastCreatedCubeX;
                break;
            case 2:
                CreateCube();
                posXDiamondRight = lastCreatedCubeX;
                // The second real cube lies one cube width plus box distance away, plus a random
                // part of up to the jumpable width less one cube width and 1.
                createPositionX += cubeWidth + Defs.MIN_DISTANCE_BETWEEN_BOXES + FixedRandom.Random(0f, maxJumpableWidth - cubeWidth - 1f);
                CreateCube();
                lastJumpCubeX = lastCreatedCubeX;
                break;
            case 3:
                // Three real cubes are packed side by side with no random gap.
                for (int i = 0; i < 3; i++) {
                    CreateCube();
                    if (i == 0) {
                        posXDiamondRight = lastCreatedCubeX;
                    }
                    if (i < 2) {
                        createPositionX += cubeWidth + Defs.MIN_DISTANCE_BETWEEN_BOXES;
                    } else {
                        lastJumpCubeX = lastCreatedCubeX;
                    }
                }
                break;
        }
        lastCubeOfJumpOverWasTop = creatingTopCubes;
        // The cursor still stands at the last real cube, so decoys are limited to x values before
        // it.
        float sequenceEnd = createPositionX;

        if (createDiamonds) {
            // A diamond is placed only when the span exceeds 4, at 35 to 65 percent of it, on the
            // side of the real cubes.
            float diamondWidth = posXDiamondRight - posXDiamondLeft;
            if (diamondWidth > 4f) {
                float diDistancePercentage = FixedRandom.Random(0.35f, 0.65f);
                float diPosX = posXDiamondLeft + (diamondWidth * diDistancePercentage);

                if (ActivateDiamond(new Vector3(diPosX, 1f, 0f), creatingTopCubes)) {
                    lastDiamondX = diPosX;
                }
            }
        }
        lastCreatingTopCubes = creatingTopCubes;
        creatingFakes = true;
        // A side change leaves extra landing room of 4 plus a difficulty-based amount before the
        // first decoy.
        if (shifted) {
            float spacingBetweenCubesInsideOneSequence = 0f;
            switch (gameResetter.gameMode) {
                case GameMode.Endless:
                    spacingBetweenCubesInsideOneSequence = GameEngineMath.ScaleValueInvertedWithSourceClamped(GameResetter.score, 0f, 400f * Defs.DIFFICULTY_INCREASE_FACTOR, 3.5f, MIN_LANDING_SPACING);
                    break;
                case GameMode.Stage:
                    spacingBetweenCubesInsideOneSequence = GameEngineMath.ScaleValueInvertedWithSourceClamped(gameResetter.currentStage, 1f, 40f, 5.5f, MIN_LANDING_SPACING);
                    break;
            }
            float shiftDistance = 4f + FixedRandom.Random(0f, spacingBetweenCubesInsideOneSequence);
            lastSpacingShift += shiftDistance;
        }
        // Decoys go on the side opposite the real cubes.
        creatingTopCubes = !creatingTopCubes;
        
        // increasing chance to create fake cube after every false cube
        int chance = 65;
        int falseCubes = 0;
        float firstFalsePosX = Defs.UNDEFINED_POS_X;
        bool firstFalseWall = false;
        // Runs while the decoy start is left of sequenceEnd; each decoy moves the start past
        // itself, and a per-decoy roll can end the loop early.
        for (;;) {
            // Check if jumpover sequence too short for another cube/wall fake add or exceeds maxJumpableWidth .
            if(sequenceEnd > lastSpacingShift) {
                float position = lastSpacingShift;
                // 50% chance that we add the cube at a totally random position within the jump segment ..
                if (FixedRandom.RandomBool(50)) {
                    // Otherwise a 90 percent chance keeps the decoy in the first quarter of the
                    // remaining width, and else it sits right at the start.
                    position = position + FixedRandom.Random(0f, sequenceEnd - lastSpacingShift);
                } // else 90% chance to create the cube nearer to the last one.
                else if (FixedRandom.RandomBool(90)) {
                    float widthLeft = sequenceEnd - lastSpacingShift;
                    widthLeft = widthLeft * 0.25f;
                    position = position + FixedRandom.Random(0f, widthLeft);
                }
                // check if cube would be to far away from the last jump cube and change to wall if that is the case
                bool middleWall = false;
                bool wallIsFake = false;
                if(falseCubes == 0) {
                    // For the first decoy the span covers the decoy and the last real cube. With
                    // lastJumpCubeX 30, cube width 1 and position 25 it is 30 + 1 - 24 = 7; with a
                    // jumpable width of 10 that exceeds 6.5 and forces a wall.
                    float widthFromLeftCubeToFakeRight = lastJumpCubeX + cubeWidth - (position - cubeWidth);
                    if(widthFromLeftCubeToFakeRight > maxJumpableWidth * 0.65f) {
                        wallIsFake = true;
                    }
                }

                if (FixedRandom.RandomBool(chance) || wallIsFake) {
                    AddWallAt(position);
                    // Decoy walls are remembered so AddWallSequence can keep an opposite-side wall
                    // far enough away.
                    lastFakeWallPositionX = position;
                    lastFakeWallWasTop = creatingTopCubes;
                    middleWall = true;
                } else {
                    CreateCube(position);
                }
                falseCubes++;
                if (falseCubes == 1) {
                    firstFalsePosX = position;
                    firstFalseWall = middleWall;
                }
                chance = chance - 30;
                
                // The next decoy start lies past this one by a cube width, box distance and a
                // random part of the remaining width.
                lastSpacingShift = position + (cubeWidth + Defs.MIN_DISTANCE_BETWEEN_BOXES + FixedRandom.Random(0f, sequenceEnd - position));
            } else {
                break;
            }
            int chanceCreateCount = 0;
            switch (gameResetter.gameMode) {
                case GameMode.Endless:
                    chanceCreateCount = (int)GameEngineMath.ScaleValueInvertedWithSourceClamped(GameResetter.score, 0f, 500f * Defs.DIFFICULTY_INCREASE_FACTOR, 25f, 15f);
                    break;
                case GameMode.Stage:
                    chanceCreateCount = (int)GameEngineMath.ScaleValueInvertedWithSourceClamped(gameResetter.currentStage, 1f, 50f, 45f, 15f);
                    break;
            }
            // The stop chance per decoy is derived from score or stage, between the listed end
            // values.
            if (FixedRandom.RandomBool(chanceCreateCount)) {
                break;
            }
        }
        // Cleared before the spacing so later real cubes update the non-fake tracking again.
        creatingFakes = false;
        transform.rotation = originalRotation;
        AddSpacingAfterSequence();
    }
	private void AddWallAt(float wallX) {
		AddWallAt(wallX, false);
	}

	/// <summary>
	/// Stacks three cubes at one x starting at the cylinder surface; with segment height 1 and cube
	/// width 1 the centres are 1, 2.2 and 3.4 before the side sign. skipFirstStone leaves out the
	/// lowest. Wall cubes never update lastCreatedCubeX.
	/// </summary>
	private void AddWallAt(float wallX, bool skipFirstStone) {
		justCreatingWall = true;
		float newPosY = gameObject.transform.position.y + cylinderPartHeight;
		
		for (int i = 0; i < 3; i++) {
			if (!skipFirstStone || i != 0) {
				ActivateCube(new Vector3(wallX, newPosY, 0f), false);
			}
			newPosY += cubeWidth + MIN_DISTANCE_BETWEEN_CUBES;
		}
		justCreatingWall = false;
	}
    /// <summary>
    /// Records where the spacing starts, then moves the cursor by 2 for walls or by 8 plus a
    /// difficulty-based random amount otherwise, and stores that amount in lastAddedSpacing.
    /// </summary>
    private float AddSpacingAfterSequence(ObstacleType obstacleType = ObstacleType.Any) {
        spacingStartXAfterLastSequence = createPositionX;
        float addPosX = 0f;
        switch(obstacleType) {
            case ObstacleType.Wall:
                addPosX = 2f;
                break;
            default:
                float min = 0f;
                float max = 0f;
                switch (gameResetter.gameMode) {
                    case GameMode.Endless:
                        min = GameEngineMath.ScaleValueInvertedWithSourceClamped(GameResetter.score, 0f, 500f * Defs.DIFFICULTY_INCREASE_FACTOR, 1f, 0f);
                        max = GameEngineMath.ScaleValueInvertedWithSourceClamped(GameResetter.score, 0f, 500f * Defs.DIFFICULTY_INCREASE_FACTOR, 5f, 2f);
                        break;
                    case GameMode.Stage:
                        min = GameEngineMath.ScaleValueInvertedWithSourceClamped(gameResetter.currentStage, 1f, 35f, 4f, 0f);
                        max = GameEngineMath.ScaleValueInvertedWithSourceClamped(gameResetter.currentStage, 1f, 35f, 12f, 2f);
                        break;
                }
                addPosX = 8f + FixedRandom.Random(min, max);
                break;
        }
        createPositionX += addPosX;
        lastAddedSpacing = addPosX;
        return addPosX;
    }
   
    /// <summary>
    /// Places the single pooled diamond above or below the track; returns false when the diamond is
    /// still active or, in Stage mode, when the position is at or past the goal x.
    /// </summary>
    private bool ActivateDiamond(Vector3 position, bool top) {
        bool didActivate = false;
        GameObject diamond = GetInactiveDiamond();
        if (diamond != null) {
            // if game is replaying level and diamond was already collected
            bool alreadycollected = false;
            // dont create diamonds behind cylinder goal position
            // for next level
            bool behindGoal = gameResetter.gameMode == GameMode.Stage && position.x >= goalCylinderPartPosX;
            if (!behindGoal) {
                Quaternion originalRotation = transform.rotation;
                SetNormalRotation();
                // y is made positive and then negated for the bottom side, so callers may pass
                // either sign.
                position.y = Mathf.Abs(position.y);
                if (!top) {
                    position.y *= -1f;
                    diamond.transform.localScale = scaleDiamondBottom;
                } else {
                    diamond.transform.localScale = scaleDiamondTop;
                }
                diamond.transform.position = position;
                // The stage diamond counter increments for every placed diamond, shown or not, so
                // numbering follows placement order alone.
                gameResetter.actualDiamondIndex++;
                alreadycollected = gameResetter.gameMode == GameMode.Stage && gameResetter.IsDiamondCollected(gameResetter.actualDiamondIndex);
                // An already collected stage diamond stays hidden yet still counts as placed, and
                // the pool slot stays free.
                if (!alreadycollected) {
                    diamond.SetActive(true);
                }
                diamondsCreated++;
                transform.rotation = originalRotation;
                didActivate = true;
            }
        }
        return didActivate;
    }
    /// <summary>
    /// Activates a free pooled cube at position on the side given by creatingTopCubes and updates
    /// the tracking fields; returns false when the stage limit is reached or the pool is empty.
    /// </summary>
    private bool ActivateCube(Vector3 position, bool setAsLast) {
        // no cubes beyond the last allowed position before the stage goal
        if (gameResetter.gameMode == GameMode.Stage && !gameResetter.isTutorial && !gameResetter.demoMode && position.x >= lastAllowedCubeX) {
            sealedCubes = true;
            return false;
        }
        bool didActivate = false;
        // Normal rotation during placement makes the world position of the child cube mean the
        // same whether the track is flipped or not.
        Quaternion originalRotation = transform.rotation;
        SetNormalRotation();
        int index;
        GameObject cube = GetInactiveCube(out index);
        if (cube != null) {
            if (allowChangeMaterial) {
                MeshRenderer r = cube.GetComponent<MeshRenderer>();
                r.material = alternateMaterials[currentMaterialIndex];
            }
            Rigidbody body = (Rigidbody)cubePoolBody[index];
            if(body != null) {
                // Wall cubes get a different Rigidbody mass from single cubes.
                body.mass = justCreatingWall ? Defs.BODY_MASS_WALL : 1f;
            }
            /* Positionen normalisieren und je nach Flag oben oder unten platzieren*/
            position.y = Mathf.Abs(position.y);
            if (!creatingTopCubes) {
                position.y *= -1f;
            }
            cube.transform.position = position;
            cube.SetActive(true);
            didActivate = true;
            // Only single cubes, not wall stones, record lastCreatedCubeX.
            if (setAsLast) {
                lastCreatedCubeX = position.x;
            }
            // lastActivatedCube follows the cube with the largest x; while it is null, only a
            // single cube can start it.
            if (lastActivatedCube != null) {
                if (cube.transform.position.x > lastActivatedCube.transform.position.x) {
                    lastActivatedCube = cube;
                }
            } else {
                if (setAsLast) {
                    lastActivatedCube = cube;
                }
            }
            // Decoys are skipped so scene sequences and diamond spans refer to real cubes only.
            if (!creatingFakes) {
                lastNonFakeCreatedX = position.x;
                lastNonFakeCubeWasTop = creatingTopCubes;
            }
        }
        transform.rotation = originalRotation;
        return didActivate;
    }

    /// <summary>
    /// Linear scan for the first inactive cube; index gets Defs.NO_INDEX when none is free.
    /// </summary>
    private GameObject GetInactiveCube(out int index) {
        for (int i = 0; i < CNT_CUBES; i++) {
            GameObject cube = (GameObject)cubePool[i];
            if (cube != null && cube.GetActive() == false) {
                index = i;
                return cube;
            }
        }
		index = Defs.NO_INDEX;
        return null;
    }
    private GameObject GetInactiveDiamond() {
        for (int i = 0; i < CNT_DIAMONDS; i++) {
            GameObject diamond = (GameObject)diamondPool[i];
            if (diamond != null && diamond.GetActive() == false) {
                return diamond;
            }
        }
        return null;
    }
    /// <summary>
    /// Stage mode seeds from the stage number, with special values for stages 1 and 4, so a stage
    /// builds the same course each time; Endless mode uses a new Unity random seed.
    /// </summary>
    private int GetRandomSeed() {
        if (gameResetter.gameMode == GameMode.Stage) {
            switch (gameResetter.currentStage) {
                case 1: return 10000;
                case 4: return 40004;
                default:
                    return gameResetter.currentStage;
            }
        } else {
            return UnityEngine.Random.Range(0, 10000000);
        }
    }
    /// <summary>
    /// Restarts generation: seed first so every later draw is reproducible, then clear state, place
    /// the cursor ahead of the runner, compute the stage goal, lay out segments, and build the
    /// tutorial or the first five sequences.
    /// </summary>
    public void Reset(bool tutorial) {
        int seed = GetRandomSeed();
        FixedRandom.Seed(seed);

        // Tutorial triggers from an earlier tutorial build are destroyed before new ones can be
        // made.
        if (tutorialTriggerA != null) {
            Destroy(tutorialTriggerA);
        }
        if (prefabTutorialB != null) {
            Destroy(tutorialTriggerB);
        }
        if (prefabTutorialC != null) {
            Destroy(tutorialTriggerC);
        }

        /* Reset some variables */
        lastAddedSpacing = 0f;
        jumpOversInARow = 0;
        wallSequencesInRow = 0;
        cntSequencesCreated = 0;
        justCreatingWall = false;
        lastNonFakeCubeWasTop = false;
        sealedCubes = false;
        creatingFakes = false;
        currentMaterialIndex = 0;
        DeactivateDiamonds();
        ResetGoalPart();

        diamondsCreated = 0;
        if(exchangedCylinderPart != null) {
            exchangedCylinderPart.SetActive(true);
            exchangedCylinderPart = null;
        }
        lastActivatedCube = null;
        // Generation starts Defs.FIRST_CUBE_DISTANCE ahead of the runner.
        createPositionX = runnerMaster.gameObject.transform.position.x + Defs.FIRST_CUBE_DISTANCE;
        if (gameResetter.gameMode == GameMode.Stage) {
            // Needs the new cursor, since the level length is measured from it.
            CalculateStageGoalPosition();
        }
        // Cleared before PositionCylinderParts so the goal part can be placed again.
        goalWasSet = false;
        // deactivate cubes and create new ones
        DeactivateCubes();

        lastCreatingTopCubes = false; 
        lastCubeOfJumpOverWasTop = false;
        // Placement assumes the unflipped side, so rotation and isFlipped are reset together.
        SetNormalRotation();
        PositionCylinderParts();
        isFlipped = false;
        
        ticksAfterReset = 0;
        deactivateIndex = 0;
        // Any diamond needs a cursor past 35 at first.
        lastDiamondX = 10f;

        lastAddedWallSequence = false;
        wasLastWallOfWallSequenceTop = false;
        lastFakeWallPositionX = Defs.UNDEFINED_POS_X;
        lastFakeWallWasTop = false;
        // start activating cubes
        if (tutorial) {
            creatingTopCubes = true;
            BuildTutorial();
        } else {
            ActivateStartCubes();
        }
		UpdateColors();
    }
    /// <summary>
    /// Renderer.material gives each renderer its own material instance, so each cube and segment is
    /// tinted separately with the color from ColorManager.
    /// </summary>
    private void UpdateColors() {
        Color32 c = ColorManager.Instance.GetCubeColor();
        for(int i = 0; i < cubePoolRenderer.Count; i++) {
            MeshRenderer r = (MeshRenderer)cubePoolRenderer[i];
            r.material.color = c;
        }
        for (int i = 0; i < cylinderPartPool.Count; i++) {
            GameObject cylPart = (GameObject)cylinderPartPool[i];
            MeshRenderer r = cylPart.GetComponent<MeshRenderer>();
            r.material.color = c;
        }
    }
    /// <summary>
    /// Stage length grows 10 per stage plus 3.5 per stage above 5, capped at stage 35. At stage 10
    /// with the cursor at 20: 20 + 50 + 100 + 17.5 = 187.5. The goal x is the first segment slot,
    /// walking from the leftmost segment in steps of cylinderPartWidth, at or past that length.
    /// </summary>
    private void CalculateStageGoalPosition() {
        int currentStage = gameResetter.currentStage;
        if(currentStage > 35) {
            currentStage = 35;
        }
        levelLength = createPositionX + 50f + currentStage * 10;
        if (currentStage > 5) {
            int diff = currentStage - 5;
            levelLength += diff * 3.5f;
        }
        GameObject leftestGO = (GameObject)cylinderPartPool[leftestCylinderPartIndex];
        float posX = leftestGO.transform.position.x;
        for (;;) {
            posX += cylinderPartWidth;
            if (posX >= levelLength) {
                goalCylinderPartPosX = posX;
                break;
            }
        }
        // Cubes stop Defs.GOAL_DISTANCE_TO_LAST_BOX before the goal so the end stays clear.
        lastAllowedCubeX = goalCylinderPartPosX - Defs.GOAL_DISTANCE_TO_LAST_BOX;

    }
    /// <summary>
    /// Fixed tutorial course: a tap trigger with one cube, a flip trigger with a wall, then a third
    /// trigger with three cubes, spaced by MIN_LANDING_SPACING and 10 or 2 units between steps.
    /// </summary>
    private void BuildTutorial() {
        // Tap tutorial
        tutorialTriggerA = Instantiate(prefabTutorialA);
        tutorialTriggerA.transform.SetParent(transform);
        tutorialTriggerA.transform.position = new Vector3(createPositionX, transform.position.y, transform.position.z);
        createPositionX += MIN_LANDING_SPACING;
        CreateCube();
        createPositionX += 10f;
        // Flip tutorial
        tutorialTriggerB = Instantiate(prefabTutorialB);
        tutorialTriggerB.transform.SetParent(transform);
        tutorialTriggerB.transform.position = new Vector3(createPositionX, transform.position.y, transform.position.z);
        createPositionX += MIN_LANDING_SPACING;
        AddWallAt(createPositionX);
        createPositionX += 2f;
        tutorialTriggerC = Instantiate(prefabTutorialC);
        tutorialTriggerC.transform.SetParent(transform);
        tutorialTriggerC.transform.position = new Vector3(createPositionX, transform.position.y, transform.position.z);
        createPositionX += MIN_LANDING_SPACING;
        CreateCube();
        createPositionX += MIN_LANDING_SPACING;
        CreateCube();
        createPositionX += MIN_LANDING_SPACING;
        CreateCube();
    }
    /// <summary>
    /// True when any touch began this frame on the left half of the screen; demo mode ignores
    /// touches.
    /// </summary>
    private bool TouchedFlip() {
        if (!gameResetter.demoMode) {
            // catch touch on left screen half
            int finger_count = Input.touchCount;
            for (int i = 0; i < finger_count; i++) {
                Touch target_touch = Input.GetTouch(i);
                if (target_touch.phase == TouchPhase.Began) {
                    if (target_touch.position.x < Screen.width * 0.5f) {
                        return true;
                    }
                }
            }
        }
        return false;
    }
    /// <summary>
    /// Frame loop: color refresh, flip input, rotation animation, segment recycling, then cube
    /// deactivation and sequence creation outside the tutorial.
    /// </summary>
    private void Update () {
        // The flag stays set until the shared gameResetter.colorResetsDone counter reaches 2; this
        // component adds one each frame it sees the flag.
        if(gameResetter.colorWasReset) {
            UpdateColors();
            gameResetter.colorResetsDone++;
            if(gameResetter.colorResetsDone == 2) {
                gameResetter.colorWasReset = false;
            }
        }
        if (!gameResetter.gameOver && TouchedFlip()) {
            Flip();
        }

        ticksAfterReset++;
        if (needRotate) {
            RotateStep();
        }
        RepositionCylinderParts();
        if (!gameResetter.isTutorial) {
            CheckDeactivation();
            CheckSequenceCreation();
        }
	}
    /// <summary>
    /// Checks three pool slots per frame in round-robin order, so all 50 are covered about every 17
    /// frames; a cube more than 50 pixels left of the screen returns to the pool.
    /// </summary>
    private void CheckDeactivation() {
        if(ticksAfterReset > REPOSITION_TICKS_SKIP) {
            for (int i = 0; i < DEACTIVATION_CHECK_SKIPS; i++) {
                GameObject cube = (GameObject)cubePool[deactivateIndex];
                if (cube != null && cube.GetActive()) {
                    if (Camera.main.WorldToScreenPoint(cube.transform.position).x < -50f) {
                        cube.SetActive(false);
                    }
                }
                deactivateIndex++;
                if (deactivateIndex >= CNT_CUBES) {
                    deactivateIndex = 0;
                }
            }
        }
    }
    /// <summary>
    /// Every ninth frame, when the rightmost cube is less than 100 pixels past the right screen
    /// edge, one more sequence is added ahead.
    /// </summary>
    private void CheckSequenceCreation() {
        if (lastActivatedCube != null && ticksAfterReset > REPOSITION_TICKS_SKIP && ticksAfterReset % SEQUENCE_CREATION_SKIPS == 0) {
            if (Camera.main.WorldToScreenPoint(lastActivatedCube.transform.position).x < Screen.width + 100) {
                AddCubeSequence();
            }
        }
    }
	/// <summary>
	/// Starts a half turn to the other side. In the tutorial it only works at the flip step, which
	/// it then completes. Because isFlipped changes only when RotateStep finishes, a tap during a
	/// turn sets the same target again and only replays the sound.
	/// </summary>
	public void Flip() {
        if (gameResetter.isTutorial && gameResetter.tutorialStep != TutorialStep.Flip) {
            return;
        }
        if(gameResetter.tutorialStep == TutorialStep.Flip) {
            gameResetter.tutorialStep = TutorialStep.None;
            gameResetter.mustResetFootSteps = true;
        }
		auFlip.Play();
        if (isFlipped) {
            targetRotation = TARGET_ROTATION_NORMAL;
        } else {
            targetRotation = TARGET_ROTATION_FLIPPED;
        }
        if(rotationDone == 0f) {
            needRotate = true;
        }
	}
    /// <summary>
    /// Turns 15 degrees per frame, so a flip takes 12 frames; at 180 degrees the y angle snaps to
    /// the exact target to remove accumulated drift.
    /// </summary>
    private void RotateStep () {
        transform.Rotate(Vector3.down, 15f);
        rotationDone += 15f;
        if (rotationDone >= 180f) {
            rotationDone = 0f;
            needRotate = false;
            SetRotation(targetRotation);
            isFlipped = !isFlipped;
        }
    }
    /// <summary>
    /// Sets both x and y euler angles to 90, the pose all placement code assumes.
    /// </summary>
    private void SetNormalRotation() {
        Quaternion q = transform.rotation;
        q.eulerAngles = new Vector3(TARGET_ROTATION_NORMAL, TARGET_ROTATION_NORMAL, 0f);
        transform.rotation = q;
    }
    private void SetFlippedRotation() {
        SetRotation(TARGET_ROTATION_FLIPPED);
    }
    /// <summary>
    /// Changes only the y euler angle and keeps x and z.
    /// </summary>
    private void SetRotation(float targetRotation) {
        Quaternion q = transform.rotation;
        q.eulerAngles = new Vector3(q.eulerAngles.x, targetRotation, q.eulerAngles.z);
        transform.rotation = q;
    }
}
