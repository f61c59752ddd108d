/*
 * Adapts result and fault callbacks to CommandResponder. Results go to the result handler, faults
 * are logged and rewrapped as ServiceException, and a missing handler makes either call do
 * nothing. Responder<T> routes through HandlerAdapter so that a typed handler receives the
 * response cast to T.
 */
using UnityEngine;
using AstroLords.Commands;

namespace AstroLords.Services
{
	public class Responder : CommandResponder
	{
		protected ResponderResultHandler _resultHandler;
		protected ResponderFaultHandler _faultHandler;

		public Responder(ResponderResultHandler resultHandler)
		{
			_resultHandler = resultHandler;
		}

		public Responder(ResponderResultHandler resultHandler, ResponderFaultHandler faultHandler)
		{
			_resultHandler = resultHandler;
			_faultHandler = faultHandler;
		}

		protected override void DoInvokeFault(CommandException exception)
		{
			// Without a fault handler, the fault is neither logged nor reported here.
			if (_faultHandler != null)
			{
				Debug.Log(exception.Message + " " + exception);
				_faultHandler(new ServiceException(exception.Message, exception));
			}
		}

		protected override void DoInvokeResult(Response response)
		{
			if (_resultHandler != null)
			{
				_resultHandler(response);
			}
		}
	}

	internal class HandlerAdapter<T> where T : Response
	{
		public readonly ResponderResultHandler resultHandler;
		private readonly ResponderResultHandler<T> typedResultHandler;

		public HandlerAdapter(ResponderResultHandler<T> resultHandler)
		{
			this.resultHandler = onAdaptResult;
			typedResultHandler = resultHandler;
		}

		private void onAdaptResult(Response response)
		{
			// This is an explicit cast: a response of any other type throws InvalidCastException,
			// while null passes through as null.
			typedResultHandler((T)response);
		}
	}

	public class Responder<T> : Responder where T : Response
	{
		/// <summary>
		/// The adapter object lives on only through the delegate it hands to the base constructor.
		/// </summary>
		public Responder(ResponderResultHandler<T> resultHandler) : base(new HandlerAdapter<T>(resultHandler).resultHandler)
		{
		}

		public Responder(ResponderResultHandler<T> resultHandler, ResponderFaultHandler faultHandler) : base(new HandlerAdapter<T>(resultHandler).resultHandler, faultHandler)
		{
		}
	}
}
