/*
 * Base responders for UI requests. They route a successful reply to a typed command callback and
 * handle failures by showing an alert. UIResponder casts the reply's command to T and calls the
 * overridable onCommandResult. CommandResponder forwards that command to a delegate supplied by
 * the caller.
 */
using AstroLords.Commands;

namespace AstroLords.Services
{

    public class UIResponder<T> : Responder where T : Command {
        /// <summary>
        /// The parameterless constructor installs both the built-in result and fault handling.
        /// </summary>
        public UIResponder() : base(null) {
            _resultHandler = onResult;
            _faultHandler = onFault;
        }

        /// <summary>
        /// When a fault handler is supplied it goes to the base class, and onFault is not
        /// installed.
        /// </summary>
        public UIResponder(ResponderFaultHandler faultHandler)
            : base(null, faultHandler) {
            _resultHandler = onResult;
        }

        void onResult(Response response) {
            onCommandResult((T)response.command);
        }

        protected virtual void onCommandResult(T command) {
        }

        /// <summary>
        /// Hides the waiting popup first, then suppresses the alert for three cases: a war-slot
        /// overlimit that DiplomacyController handles, the subscription-expired code, and server
        /// errors not allowed for the failing command. Any other error is shown as an alert once
        /// popups are ready.
        /// </summary>
        protected virtual void onFault(ServiceException exception) {
            WaitingTimerPopup.Hide();
            if (DiplomacyController.handleWarSlotOverlimitException(exception)) {
                return;
            }
            if (exception.ToString() == Assets.Scripts.AstroLords.Config.AppGlobalConstants.ErrorCodes.SubscriptionExpired) {
                return;
            }

            if (!ServerErrorMessagePopup.ServerExceptionIsAllowed(exception.commandException.data.GetServerCommand(), exception.ToString())) {
                return;
            }
            GameController.Instance.WaitForPopupsInitedAndCall(() => {
                PopUpController.Instance.showAlertWithMessageKey(exception.ToString());
            });
       }
    }

    public class CommandResponder<T> : UIResponder<Command> where T : Command {
        private readonly ResponderCommandResultHandler<T> _commandResultHandler;

        public CommandResponder(ResponderCommandResultHandler<T> commandResultHandler) {
            _commandResultHandler = commandResultHandler;
        }

        public CommandResponder(ResponderCommandResultHandler<T> commandResultHandler, ResponderFaultHandler faultHandler) : base(faultHandler)
        {
            _commandResultHandler = commandResultHandler;
        }

        /// <summary>
        /// The base call runs first, then the command is cast to T. The cast throws if the reply
        /// carries a different command type.
        /// </summary>
        protected override void onCommandResult(Command command) {
            base.onCommandResult(command);
            _commandResultHandler((T)command);
        }
    }
}
