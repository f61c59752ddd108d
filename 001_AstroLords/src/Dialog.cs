/*
 * Base class for dialog windows that tracks which dialogs are open and which one was shown before
 * the current one. A static list of open dialogs raises DialogShown when the first dialog opens
 * and AllDialogsClosed when the last one closes. Show and Hide keep that list and the
 * _previous/_current pair up to date. A back button hides the current dialog and shows the
 * previous one again.
 */
using System.Collections;
using UnityEngine;

/// <summary>
/// Simple dialog window.
/// </summary>
public class Dialog : MonoBehaviour
{
    #region States

    [SerializeField]
    private UIEventListener[] _buttonsClose;
    [SerializeField]
    private UIEventListener[] _buttonsOk;
    [SerializeField]
    private UIEventListener[] _buttonsBack;

    #endregion

    #region Opened dialogs

    /// <summary>
    /// Holds each open dialog once, because AddOpenedDialog ignores duplicates and
    /// RemoveOpenedDialog ignores dialogs that are not in the list.
    /// </summary>
    private static readonly ArrayList _dialogs = new ArrayList();

    public static event System.EventHandler AllDialogsClosed;
    public static event System.EventHandler DialogShown;
    public event System.EventHandler onClosed;
    public event System.EventHandler onShown;

    protected static Dialog _previous = null;
    private static Dialog _current = null;

    public static int DialogCount
    {
        get { return _dialogs.Count; }
    }

    #endregion

    /// <summary>
    /// Removes every subscriber of both static events; the instance events onClosed and onShown are
    /// left as they are.
    /// </summary>
    public static void RemoveEventListeners()
    {
        AllDialogsClosed = null;
        DialogShown = null;
    }

    public static void AddOpenedDialog(object dialog)
    {
        if (_dialogs.Contains(dialog))
            return;

        _dialogs.Add(dialog);

        // Raised only when the count goes from zero to one, not for each dialog added.
        if (_dialogs.Count == 1)
        {
            if (DialogShown != null)
                DialogShown(null, System.EventArgs.Empty);
        }
    }

    public static void RemoveOpenedDialog(object dialog)
    {
        if (_dialogs.Contains(dialog))
        {
            _dialogs.Remove(dialog);

            if (_dialogs.Count == 0)
            {
                if (AllDialogsClosed != null)
                    AllDialogsClosed(null, System.EventArgs.Empty);
            }
        }
    }

    public bool isVisible
    {
        get
        {
            return gameObject.activeInHierarchy;
        }
        set
        {
            if (value)
                Show();
            else
                Hide();
        }
    }

    protected virtual void Start()
    {
        foreach (var i in _buttonsClose)
        {
            i.onClick += OnButtonClose;
        }
        foreach (var i in _buttonsOk)
        {
            i.onClick += OnButtonOk;
        }
        foreach (var i in _buttonsBack)
        {
            i.onClick += OnButtonBack;
        }
    }

    /// <summary>
    /// Hiding on destroy takes the dialog out of the static list, so a destroyed dialog no longer
    /// counts as open.
    /// </summary>
    protected virtual void OnDestroy()
    {
        Hide();
    }

    void OnButtonClose(GameObject go)
    {
        Hide();
    }

    void OnButtonOk(GameObject go)
    {
        Hide();
    }

    void OnButtonBack(GameObject go)
    {
        Hide(true);
    }

    public virtual void Show()
    {
        // When the UI strategy forbids clicks on buildings, Show returns before any state changes,
        // so the dialog stays hidden and is not counted.
        if(!Assets.Scripts.AstroLords.Config.AppGlobalVariables.getUIStrategy.isAccessClickOnBuildings)
        {
            return;
        }
        // The dialog shown before this one becomes the target of a later back button.
        if (_current != this)
        {
            // Example: A is shown, then B, giving _previous = A and _current = B. B's back button
            // hides B and calls A.Show, which sets _previous = B and _current = A.
            _previous = _current;
            _current = this;
        }
        gameObject.SetActive(true);
        AddOpenedDialog(this);
        FireShown();
        Assets.Scripts.AstroLords.Config.AppGlobalVariables.getUIStrategy.handleBuildingDialog(gameObject);
    }

    public virtual void Hide(bool goBack = false)
    {
        gameObject.SetActive(false);

        RemoveOpenedDialog(this);


        // Raised on every Hide, including the one from OnDestroy and hides of a dialog that was
        // not in the list.
        if (onClosed != null)
            onClosed(this, System.EventArgs.Empty);

        // Going back reopens the dialog that was shown before this one.
        if (goBack)
        {
            if (_previous == null)
                Debug.LogWarning("No previous dialog");
            else
                ShowPreviousWindow();
        }
    }

    protected virtual void ShowPreviousWindow()
    {
        _previous.Show();
    }

    void FireShown()
    {
        if (onShown != null)
            onShown(this, System.EventArgs.Empty);
    }
}
