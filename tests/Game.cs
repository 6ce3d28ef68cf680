using System;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using WellaVio.Game;
using Xunit;
using Object = UnityEngine.Object;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>Starts the game as the player does, in a fresh world and data folder.</summary>
static class Game
{
    public static string NewData() => Path.Combine(Path.GetTempPath(), "rings-test-" + Guid.NewGuid().ToString("N"));

    public static void Start(string data = null, int seed = 1)
    {
        Engine.Reset();
        UnityEngine.Random.InitState(seed);
        Application.persistentDataPath = data ?? NewData();
        new GameObject("GameEnter").AddComponent<GameEnter>();
        Engine.Run(2);
    }

    public static T Page<T>() where T : Component => Object.FindObjectsOfType<T>().Single();

    public static void Click(string name) => Object.FindObjectsOfType<Button>().Last(b => b.name == name && b.interactable).onClick.Invoke();

    public static RingController[] Rings => Object.FindObjectsOfType<RingController>();
}
