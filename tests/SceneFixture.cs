using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;

/// <summary>
/// The example's scene on a fresh engine, as the program starts it: the data set loaded and the
/// dummies made. PlayerPrefs go to a new folder, so "first time only" starts over.
/// </summary>
public static class SceneFixture
{
    public static List<string> Trace = new List<string>();

    public static void Start(string prefsPath = null)
    {
        UnityHost.Reset();
        Application.persistentDataPath = prefsPath ?? Path.Combine(Path.GetTempPath(), "ar-tests-" + Guid.NewGuid().ToString("N"));
        Trace = new List<string>();
        UnityHost.TraceHandler = line => Trace.Add(line);
        MainScene.Build();
        Run("wait 2");
    }

    /// <summary>Runs the example's commands, one a line.</summary>
    public static void Run(params string[] lines)
    {
        foreach (string line in lines)
        {
            Commands.Run(line);
        }
    }

    public static GameObject Find(string name)
    {
        return UnityHost.FindAny(name);
    }

    public static T Get<T>(string name) where T : Component
    {
        return UnityHost.FindAny(name).GetComponent<T>();
    }

    /// <summary>The model (ARObjScript) under the object, or null.</summary>
    public static ARObjScript Model(string name)
    {
        ARObjScript[] models = UnityHost.FindAny(name).GetComponentsInChildren<ARObjScript>(true);
        return models.Length > 0 ? models[0] : null;
    }

    /// <summary>Trace lines since the mark (a count taken from Trace.Count).</summary>
    public static List<string> Since(int mark)
    {
        return Trace.GetRange(mark, Trace.Count - mark);
    }
}
