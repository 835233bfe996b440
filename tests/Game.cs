using System;
using System.IO;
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
            ResetPlainSingletons();
            Application.persistentDataPath = Prefs;
            global::Player.Start();
            Assert.True(RunUntil(() => Shown<LoginPanel>()), "the login panel is not shown");
        }

        // A launch makes the game's plain singletons (SingletonTemplate<T>) afresh, as the engine reset does its objects.
        private static void ResetPlainSingletons()
        {
            foreach (Type type in typeof(MySceneManager).Assembly.GetTypes())
            {
                if (type.IsClass && !type.IsAbstract && !type.ContainsGenericParameters && type.GetConstructor(Type.EmptyTypes) != null)
                {
                    typeof(SingletonTemplate<>).MakeGenericType(type).GetField("s_instance", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Static).SetValue(null, null);
                }
            }
        }

        public bool RunUntil(Func<bool> condition, float seconds = 20f)
        {
            return global::Player.RunUntil(condition, seconds);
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
