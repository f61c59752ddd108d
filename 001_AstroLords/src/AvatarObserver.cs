/*
 * Shows a player's avatar from observed data and switches to the alien avatar when the player type
 * calls for it. DataChanged first reads the player type from the data along the dotted member
 * path, then passes on to the base. DataHasChanged treats its data as a username string and sets
 * the view.
 */
using System;
using AstroLords.Domain.Diplomacy;
using AstroLords.Services;
using UnityEngine;
using System.Collections.Generic;

[Obsolete]
public sealed class AvatarObserver: BaseDataTypeObserverBehaviour<object>
{
    [SerializeField] private PlayerType		_playerType = PlayerType.USER;
    /// <summary>
    /// A leading dot is stripped before splitting, so ".playerType" becomes the single key
    /// "playerType".
    /// </summary>
    [SerializeField] private string			_playerTypeEventName = ".playerType";
    private List<string>	_splittedPlayerTypeEventName;
    [SerializeField] private AvatarView _view;
    
    public override void Init()
    {
        // When no view is assigned in the inspector, it is taken from this game object.
        if (_view == null)
        {
            _view = GetComponent<AvatarView>();
        }
        base.Init();
    }
    
    public override void DataChanged(string argKey, object data)
    {
        if (_splittedPlayerTypeEventName == null || _splittedPlayerTypeEventName.Count == 0)
        {
            if (!string.IsNullOrEmpty(_playerTypeEventName))
            {
                _splittedPlayerTypeEventName = new List<string>(StringUtils.removeFirstStringIfStart(_playerTypeEventName, ".").Split('.'));
            }
        }
        
        if (data != null && _splittedPlayerTypeEventName != null && ClassUtils.isExistFieldsOrPropertiesByKey(_splittedPlayerTypeEventName, data))
        {
            _playerType		= ClassUtils.getValueByKeys<PlayerType>(data, _splittedPlayerTypeEventName);
        }
        
        // The split path is cleared after each call, so it is rebuilt from the serialized string
        // every time.
        _splittedPlayerTypeEventName = null;
        base.DataChanged(argKey, data);
    }

    protected override void DataHasChanged(string key, object data)
    {
        base.DataHasChanged(key, data);

        //если игрок в альянсе решил усердно помогать кавербазе, то для его защитника показываем аватарку default_user_avatar
        _playerType = (_playerType == PlayerType.USER && BaseService<DiplomacyService>.instance.isAlienRelation((string)data)) ? PlayerType.ALIEN : _playerType;

        // Alien avatars use the fixed name "1" in place of the username.
        var name = _playerType == PlayerType.ALIEN ? "1" : (string)data;
        _view.SetUser(name);
    }
    
    public override void OnEnable()
    {
        base.OnEnable();
        // Re-applies the stored data with an empty key each time the object is enabled.
        if (GetData == null)
        {
            return;
        }
        DataHasChanged(string.Empty, GetData);
    }
}
