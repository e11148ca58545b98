/*
 * Fixed tuning numbers in world units, masses and flags, kept as compile-time constants; the tests
 * check several of them against what the cylinder builds.
 */
using UnityEngine;

// Sizes for a cube 1 unit wide.
public static class Defs {
    public const float SCALE_DIAMOND = 0.5f;
    public const float MIN_JUMP_DISTANCE = 3f;
    public const float MAX_JUMP_DISTANCE = 6f;
    public const float MAX_JUMP_DISTANCE_ALTERNATE = 7f;
    public const bool ALTERNATE_MODE = false;
    public const float DIFFICULTY_INCREASE_FACTOR = 1f;
    public const float MIN_DISTANCE_BETWEEN_BOXES = 0.5f;
    public const float RESIZE_FACTOR = 1f;
    /// <summary>
    /// The tests expect this mass on a cube that shares its x and its side with another cube; all
    /// other cubes keep mass 1.
    /// </summary>
    public const float BODY_MASS_WALL = 100f;
    public const int NO_INDEX = -1;
    public const float FIRST_CUBE_DISTANCE = 15f;
    public const float UNDEFINED_POS_X = -100000f;
    public const float GOAL_DISTANCE_TO_LAST_BOX = 10f;
}
