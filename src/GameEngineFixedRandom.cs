using UnityEngine;

// Random numbers that follow from the seed alone, the same on every machine.
public class GameEngineFixedRandom {

    public static GameEngineFixedRandom Instance = new GameEngineFixedRandom();

    private ulong state;

    public void Seed(int seed) {
        state = (ulong)seed;
    }

    private uint Next() {
        state = state * 6364136223846793005UL + 1442695040888963407UL;
        return (uint)(state >> 32);
    }

    // min and max both included.
    public int Random(int min, int max) {
        return min + (int)(Next() % (uint)(max - min + 1));
    }

    // Between a and b, in either order.
    public float Random(float a, float b) {
        return a + (b - a) * (Next() >> 8) / 16777216f;
    }

    public bool RandomBool() {
        return Next() >= 0x80000000u;
    }

    public bool RandomBool(int percent) {
        return Random(0, 99) < percent;
    }
}
