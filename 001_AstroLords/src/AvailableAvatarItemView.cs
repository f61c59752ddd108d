/*
 * Shows one avatar in a picker: a frame matching the avatar's type, the avatar texture loaded
 * asynchronously by id behind a waiting overlay, and a selection highlight. Every serialized part
 * except the texture is optional and null-checked.
 */
using UnityEngine;
using AstroLords.AccountSettings;

public class AvailableAvatarItemView : MonoBehaviour
{
    [SerializeField]
    private UITexture _avatar;
    [SerializeField]
    private WaitingArrowWithBlackout _avatarWaiting;
    [SerializeField]
    private GameObject _selectedParent;
    [SerializeField]
    private GameObject _regularParent;
    [SerializeField]
    private GameObject _premiumParent;
    [SerializeField]
    private GameObject _customParent;

    private AvailableAvatarModel _model;
    private bool _selected;

    /// <summary>
    /// At most one of the three type frames is active for a given type. The callback hides the
    /// overlay whatever the texture load returned.
    /// </summary>
    public void Show(AvailableAvatarModel model, bool selected)
    {
        _model = model;

        if (_regularParent != null)
        {
            _regularParent.SetActive(model.Type == AvailableAvatarModel.Types.Regular);
        }

        if (_premiumParent != null)
        {
            _premiumParent.SetActive(model.Type == AvailableAvatarModel.Types.Premium);
        }

        if (_customParent != null)
        {
            _customParent.SetActive(model.Type == AvailableAvatarModel.Types.Custom);
        }

        if (_avatarWaiting != null)
        {
            _avatarWaiting.ShowWaiting();
        }

        PlayerShortInfoManager.GetAvatarTextureById(model.Id, _avatar, (bool texture) => {
            if (_avatarWaiting != null)
            {
                _avatarWaiting.Hide();
            }
        });

        Selected = selected;
    }

    /// <summary>
    /// The setter also toggles the highlight object, so Show and later selection changes both
    /// update it.
    /// </summary>
    public bool Selected
    {
        get
        {
            return _selected;
        }
        set
        {
            _selected = value;
            if (_selectedParent != null)
            {
                _selectedParent.SetActive(_selected);
            }
        }
    }
}
