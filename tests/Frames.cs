using System;
using System.Collections.Generic;
using System.Reflection;
using System.Threading;
using EnginePlayer;
using UnityEngine;
using Xunit;

namespace AstroLords.Tests
{
    static class Frames
    {
        /// <summary>Runs the engine stand-in's frames until the condition holds, failing after the time limit.</summary>
        public static void RunUntil(Func<bool> condition, int seconds = 20)
        {
            var deadline = DateTime.UtcNow.AddSeconds(seconds);
            while (!condition())
            {
                Assert.True(DateTime.UtcNow < deadline, "timed out");
                PlayerLoop.RunFrame();
                Thread.Sleep(10);
            }
        }

        /// <summary>A connection made to the game server stand-in on 127.0.0.1, not signed in yet.</summary>
        public static void Connect(GameServer.Server server)
        {
            new GameObject("network").AddComponent<MonoBehaviourInstance>();
            new ALNetwork(new List<string> { "127.0.0.1" }, server.TlsPort, server.TlsPort, false);
            bool connected = false;
            ALNetwork.Connect(success => connected = success);
            RunUntil(() => connected);
        }

        /// <summary>A field of a window's behaviour, its own class's (a part that its prefab holds, or what it shows).</summary>
        public static object Part(object owner, string field)
        {
            return owner.GetType().GetField(field, BindingFlags.NonPublic | BindingFlags.Public | BindingFlags.Instance).GetValue(owner);
        }

        /// <summary>
        /// Leaves the scene as loading another does: its objects get OnDisable and OnDestroy, where
        /// they leave the client's static events, which a reset of the loop would not tell them.
        /// </summary>
        public static void LeaveScene()
        {
            Application.LoadLevel("none");
            PlayerLoop.RunFrame();
        }

        /// <summary>
        /// What a sign-in leaves for the scenes loaded after it: the login scene's objects kept across
        /// loads (the loop, game, sound and content behaviours), the start program's scene and prefab tables, and
        /// the login's state that lets scenes other than login load.
        /// </summary>
        public static void SignedIn()
        {
            Scenes.Use();
            if (MonoBehaviourInstance.Instance == null)
                new GameObject("loop").AddComponent<MonoBehaviourInstance>();
            new GameObject("game").AddComponent<GameController>();
            new GameObject("sound").AddComponent<SoundController>();
            new GameObject("DLC").AddComponent<DLC>().Init();
            PopUpController.CreateInstance();
            typeof(LoginController).GetMethod("AddState", BindingFlags.NonPublic | BindingFlags.Static)
                .Invoke(null, new object[] { LoginController.State.ReadyToShowBase });
        }

        /// <summary>The open question for a text (InputStringPopup): the text typed into its input and applied.</summary>
        public static void TypeAnswer(string text)
        {
            var question = PopUpController.Instance.getLastActivePopUp().GetComponent<InputStringPopup>();
            var input = (UIInput)Part(question, "_input");
            input.selected = true;
            input.gameObject.SendMessage("OnInput", text);
            input.selected = false; // the click on the apply button takes the selection, and the caret, from the input
            question.OnApplyClick();
        }
    }
}
