/*
 * Helpers that boot the game as a player would, so each test starts from a fresh engine, log,
 * random seed and data folder. Start does the reset, adds GameEnter and calls Engine.Run(2) so the
 * game can set itself up. Level sends the same SelectLevel message the level map sends. Find,
 * Click, Rings, Target and Place then let tests reach controls and move rings. Logs gathers every
 * text passed to Application.logMessageReceived since the last Start.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using WellaVio.Game;
using Xunit;
using ZLMsg;
using Object = UnityEngine.Object;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>Starts the game as the player does, in a fresh world and data folder.</summary>
static class Game
{
    public static readonly List<string> Logs = new List<string>();

    static Game()
    {
        Application.logMessageReceived += (text, trace, type) => Logs.Add(text);
    }

    public static string NewData() => Path.Combine(Path.GetTempPath(), "rings-test-" + Guid.NewGuid().ToString("N"));

    public static void Start(string data = null, int seed = 1)
    {
        Engine.Reset();
        Logs.Clear();
        UnityEngine.Random.InitState(seed);
        // Setting this also drops PlayerPrefs' cached values, so prefs are read from the new
        // folder; passing a folder that already holds data restarts the game with that save.
        Application.persistentDataPath = data ?? NewData();
        new GameObject("GameEnter").AddComponent<GameEnter>();
        Engine.Run(2);
    }

    /// <summary>Starts a level as the level map does.</summary>
    public static void Level(int level)
    {
        var param = new MsgParamInt();
        param.SetParam(level);
        MsgDispatcher.SendLogicMsg(null, (int)EventMsg.SelectLevel, param);
        Engine.Run(1);
    }

    /// <summary>
    /// Takes the last match in FindObjectsOfType's order, and throws if no component of that type
    /// has the name.
    /// </summary>
    public static T Find<T>(string name) where T : Component => Object.FindObjectsOfType<T>().Last(c => c.name == name);

    public static void Click(string name)
    {
        Find<Button>(name).onClick.Invoke();
        Engine.Frame();
    }

    public static RingController[] Rings => Object.FindObjectsOfType<RingController>();

    public static Transform Target => GameObject.FindGameObjectsWithTag("Target").Single().transform;

    public static void Place(RingController ring, Vector3 position)
    {
        ring.transform.position = position;
        // Clearing the velocity keeps the ring from drifting on from where it was put.
        ring.m_Rigidbody.velocity = Vector3.zero;
    }
}
