/// <summary>
/// Button handler type that is given the ButtonCore passed as sender.
/// </summary>
public delegate void OnButton(ButtonCore sender);
