/// <summary>
/// An action made of other actions; its progress is the sum of theirs.
/// </summary>
public abstract class DLCCompositionAction : DLCAction
{
    protected readonly DLCAction[] _actions;

    protected DLCCompositionAction(DLCAction[] actions)
    {
        _actions = actions;
        TotalNumOfActions = 0;
        if (_actions != null)
        {
            foreach (DLCAction action in _actions)
                TotalNumOfActions += action.TotalNumOfActions;
        }
    }

    protected void UpdateNumOfActionsCompleted()
    {
        int completed = 0;
        if (_actions != null)
        {
            foreach (DLCAction action in _actions)
                completed += action.ActionsCompleted;
        }
        ActionsCompleted = completed;
    }
}
