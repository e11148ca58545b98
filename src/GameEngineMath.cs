using UnityEngine;

public static class GameEngineMath {

    // value clamped to [sourceMin, sourceMax], then mapped linearly: sourceMin gives a, sourceMax gives b.
    public static float ScaleValueInvertedWithSourceClamped(float value, float sourceMin, float sourceMax, float a, float b) {
        if (value < sourceMin) {
            value = sourceMin;
        }
        if (value > sourceMax) {
            value = sourceMax;
        }
        return a + (b - a) * (value - sourceMin) / (sourceMax - sourceMin);
    }
}
