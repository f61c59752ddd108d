/*
 * Lets an NGUI widget open a named popup, close the top popup or close all popups in response to
 * one chosen input event. Each NGUI event callback checks the configured trigger and calls
 * SendToPopUp, which dispatches on _messageType to PopUpController. Update deactivates the tween
 * target of a close button once its reverse tween has stopped.
 */
using UnityEngine;

public class UIPopUpButtonMessage : MonoBehaviour
{
    [SerializeField] private UITweener _tweenTarget;
    
    public Trigger trigger = Trigger.OnClick;
    [SerializeField] private PopUpMessage _messageType = PopUpMessage.OpenPopUp;

    bool mStarted = false;
    bool mHighlighted = false;
    private bool mIsNeedInokeSend = false;


    void Start() { mStarted = true; }

    void OnEnable ()
    {
        // For close messages on an object that also carries UIButtonMessage or
        // DataButtonObserverBehaviour, the trigger is forced to OnPress and a one-time Send
        // message is armed. That way those components' Send runs on press, before the popup
        // closes. Both values are recomputed on every enable.
        mIsNeedInokeSend = (_messageType == PopUpMessage.ClosePopUp || _messageType == PopUpMessage.CloseAll) && ((null != GetComponent<UIButtonMessage>()) || (null != GetComponent<DataButtonObserverBehaviour>()));
        trigger = mIsNeedInokeSend ? Trigger.OnPress : trigger;
        if (mStarted && mHighlighted) OnHover(UICamera.IsHighlighted(gameObject));
    }


    void OnHover (bool isOver)
    {
        if (enabled)
        {
            if (isOver && trigger == Trigger.OnMouseOver ||
                !isOver && trigger == Trigger.OnMouseOut)
            {
                SendToPopUp();
            }
            mHighlighted = isOver;
        }
    }

    void OnPress (bool isPressed)
    {
        if (enabled)
        {
            if (isPressed && trigger == Trigger.OnPress ||
                !isPressed && trigger == Trigger.OnRelease)
            {
                SendToPopUp();
            }
        }
    }
    
    void OnClick ()
    {
        if (enabled && trigger == Trigger.OnClick)
        {
            SendToPopUp();
        }
    }
    
    void OnDoubleClick ()
    {
        if (enabled && trigger == Trigger.OnDoubleClick)
        {
            SendToPopUp();
        }
    }

    private void SendToPopUp()
    {
        if (mIsNeedInokeSend)
        {
            mIsNeedInokeSend = false;
            SendMessage("Send");
        }

        switch (_messageType)
        {
            case PopUpMessage.OpenPopUp:
                // The popup is looked up by the tween target's GameObject name, so _tweenTarget
                // must be assigned for OpenPopUp.
                PopUpController.Instance.showPopUp(_tweenTarget.gameObject.name);
                break;
            case PopUpMessage.ClosePopUp:
                PopUpController.Instance.closePopup();
                break;
            case PopUpMessage.CloseAll:
                PopUpController.Instance.closeAllPopups();
                break;
        }
    }

    void Update()
    {
        if (null == _tweenTarget) return;

        // A disabled tween running in reverse on an object that is still active is taken as a
        // finished close animation, so the object is switched off.
        if (_tweenTarget.direction == AnimationOrTween.Direction.Reverse &&
            _messageType == PopUpMessage.ClosePopUp &&
            _tweenTarget.gameObject.activeSelf &&
            !_tweenTarget.enabled)
        {
            NGUITools.SetActive(_tweenTarget.gameObject, false);
        }
    }

    public enum Trigger
    {
        OnClick,
        OnMouseOver,
        OnMouseOut,
        OnPress,
        OnRelease,
        OnDoubleClick,
    }
}
