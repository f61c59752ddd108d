/*
 * Holds a user's identity: client id, ship id, name, admin flag, role and email. It is built
 * either from a name alone or from a login response in CommandData.
 */
using System;
using Astrolords.Datatypes;
using UnityEngine;

public class User {
    private string _clientId;
    private int _shipId;
    private string _name;
    private bool _isAdmin;

    public readonly ClientRoleType clientRole;
    public string Email = String.Empty;

    public event Action OnNameChanged;

    private User() {
    }

    public User(string name) : this() {
        _name = name;
    }

    /// <summary>
    /// clientID is read whatever the success flag says, while name, shipId and clientRole are read
    /// only on success. A successful response without clientRole defaults to GAMER. On failure the
    /// other fields keep their defaults and an alert is shown using the response's "error" key.
    /// </summary>
    public User(CommandData data) : this() {
        if (data.ContainsKey("clientID")) {
            _clientId = data.GetString("clientID");
        }

        bool success = data.GetBool("success");
        if (success) {
            if (data.ContainsKey("name")) {
                _name = data.GetString("name");
            }
            if (data.ContainsKey("shipId")) {
                _shipId = data.GetInt("shipId");
            }
            if (data.ContainsKey("clientRole")) {
                clientRole = (ClientRoleType)data.GetInt("clientRole");
            }else{
                clientRole = ClientRoleType.GAMER;
            }
        } else {
            Debug.LogError("Success - FALSE when user try to login");
            PopUpController.Instance.showAlertWithMessageKey(data.GetString("error"));
        }
    }

    public string ClientId {
        get { return _clientId; }
        set { _clientId = value; }
    }

    public int ShipId {
        get { return _shipId; }
    }

    public string Name {
        get {
            return _name;
        }
    }

    public bool IsAdmin {
        get { return _isAdmin; }
        set { _isAdmin = value; }
    }

    /// <summary>
    /// Builds a debug string from the runtime type name, client id, name and role.
    /// </summary>
    public override string ToString()
    {
        return "[" + GetType() + "]{id=" + ClientId + "; name=" + Name + "; role=" + clientRole + "}";
    }
}
