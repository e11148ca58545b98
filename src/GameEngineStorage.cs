/*
 * Maps file names into the persistent data folder and creates that folder on every call. Callers
 * get an absolute path whether the file exists or not, or null from the Existing variant when it
 * is absent.
 */
using UnityEngine;
using System.IO;

public static class GameEngineStorage {

    public static string GetAbsoluteStoragePath(string fileName) {
        Directory.CreateDirectory(Application.persistentDataPath);
        return Path.Combine(Application.persistentDataPath, fileName);
    }

    // null when the file does not exist yet.
    public static string GetAbsoluteExistingStoragePath(string fileName) {
        string path = GetAbsoluteStoragePath(fileName);
        return File.Exists(path) ? path : null;
    }
}
