/*
 * Wraps a typed server response together with data captured when the request was made, so the
 * result handler gets both at once. TransitionResponder stores the data, registers its own
 * onResult as the result handler, and builds the combined response when the reply arrives.
 */
using AstroLords.Commands;

namespace AstroLords.Services
{

    public class TransitionResponse<T1, T2> : Response where T2 : Response {
        public readonly T1 transitionData;
        public readonly T2 transitionResponse;

        public TransitionResponse(T1 transitionData, T2 transitionResponse)
            : base(transitionResponse.command, null) {
            this.transitionData = transitionData;
            this.transitionResponse = transitionResponse;
        }
    }

    public class TransitionResponder<T1, T2> : UIResponder<Command> where T2 : Response {
        private readonly ResponderResultHandler<TransitionResponse<T1, T2>> _transitionResultHandler;
        private readonly T1 _data;

        public TransitionResponder(T1 data, ResponderResultHandler<TransitionResponse<T1, T2>> resultHandler,
            ResponderFaultHandler faultHandler = null) : base(faultHandler) {
            // Overrides the result handler that the UIResponder base would set, so replies go
            // through onResult instead of onCommandResult.
            _resultHandler = onResult;
            _transitionResultHandler = resultHandler;
            _data = data;
        }

        void onResult(Response response) {
            // The cast to T2 fails at runtime if the incoming response is not of that type.
            _transitionResultHandler(new TransitionResponse<T1, T2>(_data, (T2)response));
        }
    }
}
