/*
 * Singleton that sends commands to the server and routes incoming data. Sent commands wait in a
 * map keyed by message id, and a reply carrying a known messageId is delivered to that command
 * once and then dropped. Data with no messageId, or an unknown one, falls back to the handler
 * registered for its server command and is ignored if there is none.
 */
using System.Collections.Generic;
using Astrolords.Datatypes;
using Assets.Scripts.AstroLords.Net;

namespace AstroLords.Commands {
	public sealed class CommandProcessor {

		/// <summary>
		/// Holds one handler per server command; Dictionary.Add throws if a second handler is
		/// registered for a command without unregistering the first.
		/// </summary>
		private Dictionary<ServerCommand, ICommandHandler> _commandHandlers;
		/// <summary>
		/// Commands still waiting for a reply, keyed by message id.
		/// </summary>
		private Dictionary<string, Command> _commands;

		private static CommandProcessor s_instance;

		private CommandProcessor () {
			// Subscribes to incoming network data once, when the singleton is first created.
			NetworkCommandsProcessor.Instance.OnDataReceived += OnDataReceived;
			_commandHandlers = new Dictionary<ServerCommand, ICommandHandler>();
			_commands = new Dictionary<string, Command>();
		}

        /// <summary>
        /// Drops all handlers and pending commands; a later reply for a dropped command falls
        /// through to the handler lookup.
        /// </summary>
        public void Reset()
        {
            _commandHandlers.Clear();
            _commands.Clear();
        }

		public static CommandProcessor Instance {
			get {
				if (s_instance == null) s_instance = new CommandProcessor();
				return s_instance;
			}
		}

		public void RegisterHandler(ServerCommand command, ICommandHandler handler) {
			lock(_commandHandlers)
				_commandHandlers.Add(command, handler);
		}

		public void UnregisterHandler (ServerCommand command) {
			lock(_commandHandlers)
				_commandHandlers.Remove(command);
		}

		public void ExecuteCommand(Command command) {
			// The command is stored before it is sent, so a reply can be matched to it; a
			// duplicate message id makes Add throw.
			lock(_commands)
				_commands.Add(command.MessageId, command);
			logSendindData(command.MessageId);
			NetworkCommandsProcessor.SendToServer(command.PrepareRequest());
		}

		private void OnDataReceived(CommandData commandData) {
		    if (commandData.ContainsKey("messageId"))
		    {
		        lock (_commands)
		        {
		            var messageId = commandData.GetString("messageId");
		            logReceivedMessage("Received message " + messageId);
		            if (_commands.ContainsKey(messageId))
		            {
		                var command = _commands[messageId];
		                logReceivedMessage("Executing command " + command.GetType() + " for message " + messageId);
		                command.OnCommandResult(commandData);
		                // The command is removed after delivery, still under the lock, so each
		                // message id is answered only once.
		                _commands.Remove(messageId);
		                return;
		            }
		        }
		    }

		    var serverCommand = commandData.GetServerCommand();
		    lock(_commandHandlers)
				if (!_commandHandlers.ContainsKey(serverCommand))
					return;
			var handler = _commandHandlers[serverCommand];
			handler.OnCommandResult(commandData);
		}

		private void logSendindData(string message) {
		}

		private void logReceivedMessage(string message) {
		}
	}
}
