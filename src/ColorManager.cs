/*
 * A scene-wide singleton holding the cube colour, which GetCubeColor returns unchanged.
 */
using UnityEngine;

public class ColorManager : GameEngineSingleton<ColorManager> {

    public Color32 cubeColor;

    public Color32 GetCubeColor() {
        return cubeColor;
    }
}
