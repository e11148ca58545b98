using UnityEngine;
using System;
using System.Collections.Generic;
using System.IO;
using System.Security.Cryptography;
using System.Text;
using Claunia.PropertyList;

// The player's preferences, key to value, kept as an XML property list encrypted with a key.
public class GameEnginePropertyList : Dictionary<string, object> {

    private const int IV_LENGTH = 16;

    private static Aes CreateAes(string key) {
        Aes aes = Aes.Create();
        aes.Key = SHA256.HashData(Encoding.UTF8.GetBytes(key));
        return aes;
    }

    public void SaveToFile(string path, string key) {
        byte[] plist = Encoding.UTF8.GetBytes(NSObject.Wrap(this).ToXmlPropertyList());
        using (Aes aes = CreateAes(key)) {
            byte[] iv = aes.IV;
            byte[] encrypted = aes.EncryptCbc(plist, iv);
            using (FileStream file = File.Create(path)) {
                file.Write(iv, 0, iv.Length);
                file.Write(encrypted, 0, encrypted.Length);
            }
        }
    }

    // A null path, a missing file or one that can't be read with this key leaves the list as it is: the defaults.
    public void LoadFromFile(string path, string key) {
        try {
            byte[] data = File.ReadAllBytes(path);
            Dictionary<string, object> values;
            using (Aes aes = CreateAes(key)) {
                byte[] plist = aes.DecryptCbc(data.AsSpan(IV_LENGTH), data.AsSpan(0, IV_LENGTH));
                values = (Dictionary<string, object>)PropertyListParser.Parse(plist).ToObject();
            }
            foreach (KeyValuePair<string, object> entry in values) {
                this[entry.Key] = entry.Value;
            }
        } catch (Exception) {
        }
    }
}
