using System;
using System.IO;
using System.Reflection;
using UnityEngine;

[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]

static class Helpers {
    /// <summary>Fills a serialized field, as a scene file would.</summary>
    public static T Set<T>(this T target, string field, object value) {
        for (var t = target.GetType(); t != null; t = t.BaseType) {
            var f = t.GetField(field, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
            if (f != null) {
                f.SetValue(target, value);
                return target;
            }
        }
        throw new ArgumentException(field);
    }

    public static T Get<T>(this object target, string field) {
        for (var t = target.GetType(); t != null; t = t.BaseType) {
            var f = t.GetField(field, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
            if (f != null) return (T)f.GetValue(target);
        }
        throw new ArgumentException(field);
    }

    /// <summary>A fresh engine and an empty data folder.</summary>
    public static string NewEngine() {
        Engine.Reset();
        var dir = Path.Combine(Path.GetTempPath(), "reader-tests-" + Guid.NewGuid().ToString("N"));
        Directory.CreateDirectory(dir);
        Application.persistentDataPath = dir;
        return dir;
    }

    public static GameObject Inactive(string name, params Type[] types) {
        var go = new GameObject(name);
        go.SetActive(false);
        foreach (var t in types) go.AddComponent(t);
        return go;
    }
}
