// Stand-in for the Easy Save 2 asset (ES2): keys kept in one JSON file, es2.json, under Application.persistentDataPath; written on every Save/Delete.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text.Json;
using System.Text.Json.Nodes;
using UnityEngine;

public static class ES2
{
    static JsonObject data;
    static string loadedFrom;

    static ES2() { Engine.Resetting += () => { data = null; loadedFrom = null; }; }

    static string FilePath { get { return Path.Combine(Application.persistentDataPath, "es2.json"); } }

    static JsonObject Data
    {
        get
        {
            string path = FilePath;
            if (data == null || loadedFrom != path)
            {
                data = File.Exists(path) ? JsonNode.Parse(File.ReadAllText(path)) as JsonObject ?? new JsonObject() : new JsonObject();
                loadedFrom = path;
            }
            return data;
        }
    }

    static void Write()
    {
        Directory.CreateDirectory(Path.GetDirectoryName(loadedFrom));
        string tmp = loadedFrom + ".tmp";
        File.WriteAllText(tmp, data.ToJsonString(new JsonSerializerOptions { WriteIndented = true }));
        File.Move(tmp, loadedFrom, true);
    }

    public static void Save<T>(T value, string key)
    {
        JsonNode node;
        object v = value;
        if (v is Vector3 p) node = new JsonArray(p.x, p.y, p.z);
        else if (v is Quaternion q) node = new JsonArray(q.x, q.y, q.z, q.w);
        else node = JsonSerializer.SerializeToNode(value);
        Data[key] = new JsonObject { ["type"] = typeof(T).Name, ["value"] = node };
        Write();
    }

    public static T Load<T>(string key)
    {
        if (!Data.TryGetPropertyValue(key, out JsonNode entry) || entry == null)
            throw new KeyNotFoundException("ES2: no data with the tag '" + key + "' in " + FilePath);
        JsonNode node = entry["value"];
        if (typeof(T) == typeof(Vector3))
            return (T)(object)new Vector3((float)node[0], (float)node[1], (float)node[2]);
        if (typeof(T) == typeof(Quaternion))
            return (T)(object)new Quaternion((float)node[0], (float)node[1], (float)node[2], (float)node[3]);
        return node.Deserialize<T>();
    }

    public static bool Exists(string key)
    {
        // In this stub the whole string is one key; Easy Save 2 reads a "file?tag=name" identifier
        // as a file and a tag.
        return Data.ContainsKey(key);
    }

    public static void Delete(string key)
    {
        if (Data.Remove(key)) Write();
    }
}
