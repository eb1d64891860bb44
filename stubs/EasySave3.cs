// Stand-in for Easy Save 3: every key is kept in one JSON file under
// Application.persistentDataPath. The settings' encryption fields are kept, but the file is
// written as plain JSON.
using System.Collections.Generic;
using System.IO;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using UnityEngine;

public class ES3Settings
{
    public ES3.EncryptionType encryptionType;
    public string encryptionPassword;
}

public static class ES3
{
    public enum EncryptionType { None, AES }

    static string FilePath => Path.Combine(Application.persistentDataPath, "SaveFile.es3");

    static JObject Read() => File.Exists(FilePath) ? JObject.Parse(File.ReadAllText(FilePath)) : new JObject();

    public static void Save<T>(string key, T value, ES3Settings settings = null)
    {
        var all = Read();
        all[key] = JToken.FromObject(value);
        Directory.CreateDirectory(Application.persistentDataPath);
        File.WriteAllText(FilePath, all.ToString(Formatting.None));
    }

    /// <summary>Throws KeyNotFoundException for a key that was never saved, as Easy Save does.</summary>
    public static T Load<T>(string key, ES3Settings settings = null)
    {
        if (!Read().TryGetValue(key, out var token))
            throw new KeyNotFoundException("Key \"" + key + "\" was not found in file \"SaveFile.es3\"");
        return token.ToObject<T>();
    }

    public static bool KeyExists(string key, ES3Settings settings = null) => Read().ContainsKey(key);
}
