// The tests' harness: the game started as the host starts it, in a fresh data folder, with the credit
// server stand-in in-process on a free port; input goes through the example host's own delivery.
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using CreditServerStub;
using HedgehogTeam.EasyTouch;
using Ixberex;
using SydaTia.Game;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using Host = Example.Program;
using Object = UnityEngine.Object;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Tests
{
    public static class Game
    {
        static CreditServer s_Server;

        /// <summary>A new install: an empty data folder, then the game starts (or not).</summary>
        public static void Fresh(bool start = true, int seed = 1)
        {
            Environment.SetEnvironmentVariable("GAME_DATA_PATH", Directory.CreateTempSubdirectory("game").FullName);
            Restart(start, seed);
        }

        /// <summary>The program ends and starts again over the same saved data: no object and no singleton survives.</summary>
        public static void Restart(bool start = true, int seed = 1)
        {
            EngineLoop.Reset();
            // The old InputMgr's subscriptions to EasyTouch's static events end with the old program.
            foreach (FieldInfo field in typeof(EasyTouch).GetFields(BindingFlags.NonPublic | BindingFlags.Static))
            {
                field.SetValue(null, null);
            }
            foreach (Type type in typeof(GameInit).Assembly.GetTypes())
            {
                for (Type b = type.BaseType; b != null; b = b.BaseType)
                {
                    if (b.IsGenericType && b.GetGenericArguments()[0] == type && (b.GetGenericTypeDefinition() == typeof(TSingleton<>) || b.GetGenericTypeDefinition() == typeof(TMonoSingleton<>)))
                    {
                        b.GetField("s_Instance", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, null);
                    }
                }
            }
            DataClassHandler<CreditLocalData>.Load();
            DataClassHandler<CreditJackpotData>.Load();
            if (s_Server == null)
            {
                string url = "http://127.0.0.1:" + CreditServer.FreePort() + "/";
                s_Server = new CreditServer();
                s_Server.Start(url);
                CreditHttpConfig.serverUrl = url;
            }
            UnityEngine.Random.InitState(seed);
            if (start)
            {
                new GameObject("GameInit").AddComponent<GameInit>();
                Run(1f);
                Until(() => !string.IsNullOrEmpty(DataClassHandler<CreditLocalData>.data.userId));
            }
        }

        /// <summary>Steps the engine loop as the host does.</summary>
        public static void Run(float seconds)
        {
            Host.Run(seconds, 1);
        }

        /// <summary>Steps frames until the condition holds (HTTP answers arrive in real time); false after a few seconds.</summary>
        public static bool Until(Func<bool> condition, float seconds = 5f)
        {
            DateTime end = DateTime.Now.AddSeconds(seconds);
            while (!condition())
            {
                if (DateTime.Now > end)
                {
                    return false;
                }
                EngineLoop.Step(1f / 30f);
                Thread.Sleep(2);
            }
            return true;
        }

        public static void Click(string button)
        {
            Host.Click(button);
            Run(0.5f);
        }

        public static bool IsOpen<T>(T id)
        {
            AbstractPanel panel = UIMgr.S.GetPanel(id);
            return panel != null && !panel.isClosed;
        }

        /// <summary>The text of the first active Text of that node name on the open panels, front first.</summary>
        public static string Text(string node)
        {
            return Host.Panels().AsEnumerable().Reverse().SelectMany(p => p.GetComponentsInChildren<Text>()).FirstOrDefault(t => t.name == node)?.text;
        }

        public static int FilledCells()
        {
            return Object.FindObjectsOfType<CubeGridItem>().Count(c => c.IsFilled());
        }

        public static void NoErrors()
        {
            Assert.Empty(EngineLoop.Errors);
        }
    }
}
