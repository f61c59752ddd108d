/*
 * Base class for the handle that every service request returns. It collects responders in a
 * protected FIFO queue, in the order they are added. Each Add method enqueues exactly one
 * responder and returns the same token, so calls can be chained, for example
 * Execute(...).AddResponder<T>(ok, fail). The overloads differ only in the responder type that
 * wraps the callbacks: raw command data, a success flag, a typed response, a transition that
 * carries extra caller data, or the originating command.
 */
using AstroLords.Commands;
using Astrolords.Datatypes;
using System.Collections.Generic;

namespace AstroLords.Services
{
    public abstract class AsyncToken
    {
        /// <summary>
        /// Protected so derived tokens can read the queued responders; dequeue order matches the
        /// order they were added.
        /// </summary>
        protected readonly Queue<Responder> responders;

        public AsyncToken()
        {
            responders = new Queue<Responder>();
        }

        public AsyncToken AddResponder(Responder responder)
        {
            responders.Enqueue(responder);
            return this;
        }

        public AsyncToken AddCommandDataResponder(NetworkCommands.SendToServerResponseDelegate response)
        {
            responders.Enqueue(new BareCommandDataResponder(response, null));
            return this;
        }

        public AsyncToken AddSuccessResponder(System.Action<bool> response)
        {
            responders.Enqueue(new BareCommandDataResponder(response));
            return this;
        }

        public AsyncToken AddResponder(ResponderResultHandler resultHandler, ResponderFaultHandler faultHandler = null)
        {
            return AddResponder(new Responder(resultHandler, faultHandler));
        }

        public AsyncToken AddResponder<T>(ResponderResultHandler<T> resultHandler, ResponderFaultHandler faultHandler = null) where T : Response
        {
            return AddResponder(new Responder<T>(resultHandler, faultHandler));
        }
        /// <summary>
        /// The caller's data goes into the TransitionResponder together with the handler; this
        /// overload passes no fault handler.
        /// </summary>
        public AsyncToken AddResponderWithTransition<T1, T2>(T1 data, ResponderResultHandler<TransitionResponse<T1, T2>> resultHandler) where T2 : Response
        {
            return AddResponder(new TransitionResponder<T1, T2>(data, resultHandler, null));
        }
        public AsyncToken AddResponderWithTransition<T1, T2>(T1 data, ResponderResultHandler<TransitionResponse<T1, T2>> resultHandler, ResponderFaultHandler faultHandler) where T2 : Response
        {
            return AddResponder(new TransitionResponder<T1, T2>(data, resultHandler, faultHandler));
        }
        public AsyncToken AddResponderWithCommand<T>(ResponderCommandResultHandler<T> resultHandler) where T : Command
        {
            return AddResponder(new CommandResponder<T>(resultHandler));
        }
        public AsyncToken AddResponderWithCommand<T>(ResponderCommandResultHandler<T> resultHandler, ResponderFaultHandler faultHandler) where T : Command
        {
            return AddResponder(new CommandResponder<T>(resultHandler, faultHandler));
        }
    }
}
