/*
 * Turns command results and faults into one raw-data callback. Both paths give the delegate the
 * CommandData, so a fault reaches it as the exception's data.
 */
using AstroLords.Commands;
using AstroLords.Services;
using Assets.Scripts.AstroLords.Net;
using Astrolords.Datatypes;

public class BareCommandDataResponder : Responder {
	private NetworkCommands.SendToServerResponseDelegate _response;
	private CommandData _requestData;

	public BareCommandDataResponder(NetworkCommands.SendToServerResponseDelegate response, CommandData requestData) : base(null) {
		_response = response;
		_requestData = requestData;
	}
    
    public BareCommandDataResponder(System.Action<bool> onResponse) : base(null){
        // Reduces the raw reply to a success flag, which is checked on both the result and the
        // fault path.
        _response = (responseData, requestData) => {
            if (onResponse != null) {
                onResponse(NetworkCommandsProcessor.GetSuccess(responseData));
            }
        };
        // This constructor has no request data, so the wrapped delegate gets null as its second
        // argument.
        _requestData = null;
    }

	protected override void DoInvokeResult(Response response) {
		if (_response != null) {
			_response(response.data, _requestData);
		}
	}

	protected override void DoInvokeFault(CommandException exception) {
		if (_response != null) {
			// A fault calls the same delegate with exception.data, so the callback cannot tell it
			// apart from a normal reply.
			_response(exception.data, _requestData);		
		}
	}
}
