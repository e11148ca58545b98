using UnityEngine;
using System;

public class GameEngineSingleton<T> : MonoBehaviour where T : MonoBehaviour, new() {

    private static T instance;

    // The T already in the scene, else a new one, kept from then on.
    public static T Instance {
        get {
            if (!instance) {
                instance = FindObjectOfType<T>();
            }
            if (!instance) {
                PrefabAttribute prefab = (PrefabAttribute)Attribute.GetCustomAttribute(typeof(T), typeof(PrefabAttribute));
                GameObject go = new GameObject(prefab != null ? prefab.name : typeof(T).Name);
                instance = go.AddComponent<T>();
            }
            return instance;
        }
    }
}
