using System;
using System.Linq;
using System.Reflection;
using System.Threading;
using Assets.Scripts.AstroLords.Config;
using Assets.Scripts.AstroLords.Net;
using Assets.Scripts.Utilities;
using AstroLords.Commands;
using Astrolords.Datatypes;
using UnityEngine;
using Xunit;

namespace AstroLords.Tests
{
    static class ServerData
    {
        /// <summary>A server answer written out as JSON, read the way the client reads what comes in.</summary>
        public static CommandData Json(string json)
        {
            return CommandDataConverter.FromJsonStringToCommandData(json, "test");
        }

        /// <summary>A config of the server's own data (its common configs), read as the client reads it.</summary>
        public static CommandData Config(string file)
        {
            return Json(System.IO.File.ReadAllText(System.IO.Path.Combine(GameServer.Server.DefaultDataFolder, "config", "common", "common", file)));
        }

        /// <summary>The data of the server's account of the login, as its sign-in gives it (players.json's laid over newPlayer.json's).</summary>
        public static CommandData Account(string login)
        {
            string folder = GameServer.Server.DefaultDataFolder;
            var players = new GameServer.PlayerStore(System.IO.Path.Combine(folder, "players.json"), System.IO.Path.Combine(folder, "newPlayer.json"));
            return Json(players.GetServerReadyData(players.Find(login)).ToJson());
        }

        /// <summary>A message that the server pushes, handed to the client's network handlers.</summary>
        public static void Push(ServerCommand command, string json)
        {
            CommandData data = Json(json);
            data.SetCommand(command);
            NetworkCommandsProcessor.Instance.ProcessServerCommand(data, null);
        }

        /// <summary>
        /// The client's network with its connection closed (an unused port), so that a sent command waits for its answer,
        /// and the loop's instance that runs its waits.
        /// </summary>
        public static void ClosedNetwork()
        {
            if (MonoBehaviourInstance.Instance == null)
                new GameObject("loop").AddComponent<MonoBehaviourInstance>();
            new ALNetwork(new System.Collections.Generic.List<string> { "127.0.0.1" }, 9, 9, false);
        }

        /// <summary>The client's commands that wait for their answers, by message id (CommandProcessor).</summary>
        public static System.Collections.IDictionary Waiting()
        {
            return (System.Collections.IDictionary)typeof(CommandProcessor).GetField("_commands", BindingFlags.NonPublic | BindingFlags.Instance)
                .GetValue(CommandProcessor.Instance);
        }

        /// <summary>The client's command of the type that waits for its answer.</summary>
        public static T Waiting<T>()
        {
            return Waiting().Values.OfType<T>().Single();
        }

        /// <summary>The message id of the client's command of the type that waits for its answer, which the answer carries.</summary>
        public static string WaitingId<T>()
        {
            var waiting = Waiting();
            return waiting.Keys.Cast<string>().Single(id => waiting[id] is T);
        }

        /// <summary>
        /// Waits for the request to be sent (the connection stays closed) and hands the answer to
        /// the connection's commands through their own emulation entry.
        /// </summary>
        public static CommandData Answer(ServerCommand command, Action<CommandData> fill)
        {
            var deadline = DateTime.UtcNow.AddSeconds(10);
            CommandData request;
            while ((request = ALNetwork.CommandsUnderWaiting.FirstOrDefault(c => c.GetServerCommand() == command)) == null)
            {
                Assert.True(DateTime.UtcNow < deadline, "not sent");
                PlayerLoop.RunFrame();
                Thread.Sleep(5);
            }
            var answer = new CommandData(command);
            answer.SetString("messageId", request.GetString("messageId"));
            answer.SetBool("success", true);
            answer.SetLong("servt", AppGlobalVariables.ServerTick); // the server's time, which every answer carries
            fill(answer);
            object network = typeof(ALNetwork).GetField("_instance", BindingFlags.Static | BindingFlags.NonPublic).GetValue(null);
            var commands = (NetworkCommands)typeof(ALNetwork).GetField("_commands", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(network);
            commands.EmulateReceivingData(answer.ToJson());
            return request;
        }
    }
}
