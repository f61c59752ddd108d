/// <summary>
/// Popup commands; OpenPopUp is 0, so it is the default value.
/// </summary>
public enum PopUpMessage {
    OpenPopUp,
    ClosePopUp,
    CloseAll
}
