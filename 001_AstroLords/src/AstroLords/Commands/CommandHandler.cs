/*
 * Handler registered for one server command that converts each incoming message into a new
 * TResultType. On success the result is filled from the data and passed to the result callback;
 * failures go to the optional fail callback.
 */
using System;
using Astrolords.Datatypes;
using UnityEngine;

namespace AstroLords.Commands {
	public sealed class CommandHandler<TResultType> : ICommandHandler where TResultType: ICommandAdapter, new() {
		
		private Action<TResultType> _resultHandler;
		private Action<Exception> _failHandler;

		public CommandHandler(Action<TResultType> resultHandler) : this(resultHandler, null, 0) { }

		public CommandHandler(Action<TResultType> resultHandler, Action<Exception> failHandler) : this(resultHandler, failHandler, 0){}

		public CommandHandler(Action<TResultType> resultHandler, Action<Exception> failHandler, int failAfterDelay) {
			_resultHandler = resultHandler;
			_failHandler = failHandler;
		}

		public void OnCommandResult(CommandData commandData) {
			var result = new TResultType();
			CommandException conversionError = null;
			// Only data with success true is converted; otherwise the fail callback gets the
			// server's error text or, when there is no error key, "Unknown server error".
			if (commandData.GetBool("success")) {
				try {
					result.ApplyCommandData(commandData);
				} catch (Exception ex) {
					conversionError = new CommandException("Unable to create result object from command data", ex);
					if (_failHandler != null) _failHandler(conversionError);
					Debug.LogException(conversionError);
					return;
				}
				if (_resultHandler != null) {
					try {
                        _resultHandler(result);
                    } catch (Exception ex) {
                        Debug.LogException(ex);
                        Debug.LogError("Unable to call onGetHangarResponseEvent handler:" + ex.Message);
                    }
				}
			}else {
				if (_failHandler != null) _failHandler(new CommandException((commandData.ContainsKey("error")) ? commandData.GetString("error") : "Unknown server error"));
			}
		}

		public void OnCommandFail(Exception exception) {
			if (_failHandler != null) _failHandler(exception);
		}
	}
}
