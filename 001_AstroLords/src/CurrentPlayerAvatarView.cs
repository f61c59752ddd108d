/*
 * Displays the current player's avatar in a UITexture. At Start it finds the texture if none is
 * assigned, subscribes to the own-avatar-changed event and shows the waiting indicator. OnDestroy
 * removes the subscription.
 */
using UnityEngine;

public class CurrentPlayerAvatarView : MonoBehaviour
{
    [SerializeField]
    UITexture _avatarTexture;
    [SerializeField] private WaitingArrowWithBlackout _waiting;

    void Start()
    {
        if (_avatarTexture == null)
        {
            _avatarTexture = GetComponent<UITexture>();
        }
        RegisterAvatarUpdate();
        SetAvatar();
    }

    void Update()
    {
             
    }

    void RegisterAvatarUpdate()
    {
        // The handler goes on a static event, so the matching removal in OnDestroy keeps the event
        // from calling into a destroyed view.
        PlayerShortInfoManager.OnOwnAvatarChanged += SetAvatar;
    }

    void SetAvatar()
    {
        
        if (_waiting != null)
        {
            _waiting.ShowWaiting();
        }
    }
    void SetAvatar(Texture t, string _name)
    {

    }
    
    void OnAvatarDownloaded(Texture texture, string avatarOwnerName)
    {
        if (_waiting != null)
        {
            _waiting.Hide();
        }
        if (_avatarTexture == null)
        {
            return;
        }
        // A new material is built from the widget's shader before the downloaded texture is
        // assigned.
        _avatarTexture.material = new Material(_avatarTexture.shader);
        _avatarTexture.mainTexture = texture;
        // Marking the widget changed and calling Update applies the new texture right away.
        _avatarTexture.MarkAsChanged();
        _avatarTexture.Update();
    }

    void OnDestroy()
    {
        PlayerShortInfoManager.OnOwnAvatarChanged -= SetAvatar;
    }
}
