/*
 * Checks with xUnit that clamped inverted scaling maps as expected and that the seeded generator
 * repeats and keeps its bounds.
 */
using UnityEngine;
using Xunit;

// The rules that the jobs rest on.
public class RuleTests {

    [Fact]
    public void ScaleValueIsClampedToTheSourceAndMappedLinearly() {
        // -5 is clamped up to 1, the source start, which maps to 6.
        Assert.Equal(6f, GameEngineMath.ScaleValueInvertedWithSourceClamped(-5f, 1f, 35f, 6f, 2f));
        Assert.Equal(2f, GameEngineMath.ScaleValueInvertedWithSourceClamped(100f, 1f, 35f, 6f, 2f));
        // 18 lies halfway from 1 to 35, so the result lies halfway from 6 to 2.
        Assert.Equal(4f, GameEngineMath.ScaleValueInvertedWithSourceClamped(18f, 1f, 35f, 6f, 2f));
    }

    [Fact]
    public void FixedRandomFollowsItsSeedAndItsBounds() {
        GameEngineFixedRandom a = new GameEngineFixedRandom();
        GameEngineFixedRandom b = new GameEngineFixedRandom();
        a.Seed(10000);
        b.Seed(10000);
        for (int i = 0; i < 100; i++) {
            // Equal seeds must give equal sequences.
            Assert.Equal(a.Random(0, 1000), b.Random(0, 1000));
        }
        bool low = false;
        bool high = false;
        for (int i = 0; i < 200; i++) {
            int r = a.Random(1, 3);
            Assert.InRange(r, 1, 3);
            low |= r == 1;
            high |= r == 3;
            // Bounds given high first must still hold.
            Assert.InRange(a.Random(5f, 2f), 2f, 5f);
            Assert.False(a.RandomBool(0));
            Assert.True(a.RandomBool(100));
        }
        // Both 1 and 3 must turn up, so both bounds can be returned.
        Assert.True(low && high);
    }
}
