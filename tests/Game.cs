using System;
using System.Diagnostics;
using System.Threading;
using System.IO;
using System.Reflection;
using StandInServer;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Tests
{
    // The game as a person starts it: the stand-in server on a free loopback port, the Player's start views on a
    // fresh engine with prefs of its own, then frames and touches. Tests that use the engine share one collection.
    [CollectionDefinition("Engine", DisableParallelization = true)]
    public class EngineCollection
    {
    }

    public sealed class Game : IDisposable
    {
        public readonly GameServer Server = new GameServer();
        public readonly string Prefs = Path.Combine(Path.GetTempPath(), "GameTests", Guid.NewGuid().ToString("N"));

        public Game()
        {
            Server.Start(0);
            Application.persistentDataPath = Prefs;
            PlayerPrefs.SetString("Ip", GameServer.Host + ":" + Server.LoginPort);
            PlayerPrefs.Save();
        }

        // A start of the program: a fresh engine (as at the player's launch) on the same prefs, up to the login panel.
        public void Start()
        {
            EngineLoop.Reset();
            // A new process makes the game's plain-class singletons (SingletonTemplate<T>) anew, as the reset does its objects.
            foreach (Type type in typeof(MySceneManager).Assembly.GetTypes())
            {
                Type template = type.BaseType;
                if (template != null && template.IsGenericType && template.GetGenericTypeDefinition() == typeof(SingletonTemplate<>))
                {
                    template.GetField("s_instance", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, null);
                }
            }
            // and its prefs' change event has none of the last run's listeners.
            PlayerPrefData.onChanged.RemoveAllListeners();
            Application.persistentDataPath = Prefs;
            global::Player.Start();
            Assert.True(RunUntil(() => Shown<LoginPanel>()), "the login panel is not shown");
        }

        // Frames until the condition holds, for at least the seconds of game time and as long on the clock, so that a
        // slow machine's network and password hashing get their time too.
        public bool RunUntil(Func<bool> condition, float seconds = 20f)
        {
            Stopwatch clock = Stopwatch.StartNew();
            for (float t = 0f; t < seconds || clock.Elapsed.TotalSeconds < seconds; t += global::Player.Step)
            {
                if (condition())
                {
                    return true;
                }
                EngineLoop.RunFrame(global::Player.Step);
                Thread.Sleep(1);
            }
            return condition();
        }

        public static bool Shown<T>() where T : Component
        {
            T found = UnityEngine.Object.FindObjectOfType<T>();
            return found != null && found.gameObject.activeInHierarchy;
        }

        public static bool Click(string path)
        {
            return UIInput.Click(path);
        }

        public void Dispose()
        {
            EngineLoop.Reset();
            Server.Stop();
        }
    }
}
