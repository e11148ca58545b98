using System;

// Names the GameObject that GameEngineSingleton makes for its class.
public class PrefabAttribute : Attribute {

    public string name;

    public PrefabAttribute(string name) {
        this.name = name;
    }
}
