/*
 * Base request and reply unit for server calls. Each command gets a fresh GUID message id and its
 * own async token, is sent through CommandProcessor, and later receives the reply matched by that
 * id. PrepareRequest writes cmd and messageId and then lets subclasses add fields through
 * DoPrepareRequest. OnCommandResult turns the reply into a Response or a CommandException and
 * fires it on the token. The static Execute helpers send the command and attach responders to that
 * token.
 */
using System;
using Astrolords.Datatypes;
using AstroLords.Services;
using UnityEngine;

namespace AstroLords.Commands
{
    public class Command : ICommandHandler
    {
        /// <summary>
        /// Exposed through AsyncToken; every outcome of this command, success or fault, is fired on
        /// this one token.
        /// </summary>
        private readonly CommandAsyncToken _asyncToken;

        /// <summary>
        /// Numeric ServerCommand value; it is protected so a subclass can choose the command in its
        /// own constructor, as SetShipMinibotsCommand does.
        /// </summary>
        protected int _commandId;

        /// <summary>
        /// GUID string that CommandProcessor uses as the key to match a reply to this command; it
        /// is new for every instance.
        /// </summary>
        private readonly string _messageId;
        /// <summary>
        /// When true, a reply goes through DoProcessResponse even if its success flag is false.
        /// </summary>
        private readonly bool _alwaysFireResponse;

        public Command() : this(0, false) { }

        public Command(int commandId, bool alwaysFireResponse = false)
        {
            _alwaysFireResponse = alwaysFireResponse;
            _commandId = commandId;
            _messageId = Guid.NewGuid().ToString();
            _asyncToken = new CommandAsyncToken();
        }

        public ServerCommand CurrCommand { get { return (ServerCommand)_commandId; } }

        /// <summary>
        /// Sends the command and returns its token; the caller attaches any responders.
        /// </summary>
        public static AsyncToken Execute(Command command)
        {
            CommandProcessor.Instance.ExecuteCommand(command);
            return command.AsyncToken;
        }

        /// <summary>
        /// The responder is created through ClassUtils and attached to the token after the command
        /// has been handed to the processor.
        /// </summary>
        public static AsyncToken Execute<TResponder>(Command command) where TResponder: Responder
        {
            CommandProcessor.Instance.ExecuteCommand(command);
            command.AsyncToken.AddResponder(ClassUtils.createInstance<TResponder>());
            return command.AsyncToken;
        }

        public static AsyncToken ExecuteWithUIResponder(Command command, Action<ServiceException> onExecuteFault = null)
        {
            // Resource-changing commands are checked first. If the check returns true, nothing is
            // sent, the optional callback gets a ServiceException, and the returned token gets no
            // reply from this call.
            if (ClassUtils.isImplementInterface<IChangedResourcesCommand>(command))
            {
                if (ChangeResourcesResponder.assertOnEnoughResources(command as IChangedResourcesCommand))
                {
                    if (onExecuteFault != null)
                        onExecuteFault(new ServiceException("Cant execute command " + command.CurrCommand + " because of not enough resources"));
                    return command.AsyncToken;
                }
                command.AsyncToken.AddResponder(new ChangeResourcesResponder());
            }
            CommandProcessor.Instance.ExecuteCommand(command);
            command.AsyncToken.AddResponder(new UIResponder<Command>());
            return command.AsyncToken;
        }

        internal string MessageId { get { return _messageId; } }
        public AsyncToken AsyncToken { get { return _asyncToken; } }

        public void OnCommandResult(CommandData data)
        {
            try
            {
                // Example: a reply with success false and _alwaysFireResponse false takes the
                // error branch, and the reply's error string becomes the exception message.
                if (data.GetBool("success") || _alwaysFireResponse)
                {
                    var response = DoProcessResponse(data);
                    _asyncToken.FireResponse(response);
                    return;
                }
                var exception = DoProcessError(new CommandException(data.GetString("error"), data, this));
                _asyncToken.FireFault(exception);
            }
            catch (Exception ex)
            {
                // Any exception from building the response, including parsing in a subclass
                // override, becomes a fault on the token and is logged, so it does not propagate
                // out of this method.
                var exception = new ApplyCommandException("Internal error", ex, data, this);
                _asyncToken.FireFault(exception);
                Debug.LogException(ex);
            }
        }

        public void OnCommandFail(Exception exception)
        {
            // A transport failure has no reply, so the resulting exception carries null data.
            _asyncToken.FireFault(DoProcessError(new CommandException("Unable to call command " + GetType(), exception, null, this)));
        }

        internal virtual CommandData PrepareRequest()
        {
            var result = new CommandData();
            // cmd and messageId are written before the subclass fields are added.
            result.SetInt("cmd", _commandId);
            result.SetString("messageId", _messageId);
            DoPrepareRequest(result);
            return result;
        }

        /// <summary>
        /// The default wraps the raw reply; subclasses override this to parse fields or update
        /// state before returning.
        /// </summary>
        protected virtual Response DoProcessResponse(CommandData data)
        {
            return new Response(this, data);
        }

        protected virtual void DoPrepareRequest(CommandData data)
        {
        }

        protected CommandException DoProcessError(CommandException exception)
        {
            return exception;
        }
    }
}
