/*
 * Shows one captain's slot in a mission view: whether a captain is assigned, whether his state was
 * saved, and his mission result. Show stores the captain, keeps a typed reference when he is a
 * mission result, and redraws. The result block appears only for that result type and shows frag
 * stars, fate, spent resources and gained experience. A captain card is created from a prefab the
 * first time a captain is shown and is reused afterwards. Neighbour lists and the spent popup go
 * through the stored card and result.
 */
using System.Collections.Generic;
using UnityEngine;
using AstroLords.Domain;

using AstroLords.Domain.Missions.Result;
using AstroLords.Base;

public class CaptainInMissionView : MonoBehaviour
{
    /// <summary>
    /// Non-null only when the shown captain is a mission result; it drives the result section.
    /// </summary>
    MissionResutLordInfo _resultCaptain = null;
    LordInfo _captain = null;

    bool _capStateSaved = false;


    /// <summary>
    /// The existence parents and the not-saved parent are used without null checks, so they must be
    /// assigned. The other references are optional.
    /// </summary>
    [SerializeField]
    GameObject _capExistsParent = null;
    [SerializeField]
    GameObject _capNotExistsParent = null;

    [SerializeField]
    GameObject _capStateNotSavedParent = null;


    [SerializeField]
    GameObject _resultParent = null;

    [SerializeField]
    GameObject _deadParent = null;
    [SerializeField]
    GameObject _aliveParent = null;
    [SerializeField]
    GameObject _retreatedParent = null;

    [SerializeField]
    List<GameObject> _fragParents = null;
    [SerializeField]
    UIGrid _fragGrid = null;

    [SerializeField]
    UILabel _lostMinibots = null;
    [SerializeField]
    UILabel _lostShells = null;
    [SerializeField]
    UILabel _gainedXP = null;


    [SerializeField]
    GameObject _captainPrafab = null;
    CaptainView _captainView = null;


    #region Public methods
    public void Show(LordInfo captain, bool capStateSaved)
    {
        _captain = captain;
        _resultCaptain = captain as MissionResutLordInfo;
        _capStateSaved = capStateSaved;

        UpdateView();
    }
    #endregion

    #region Privet methods
    void UpdateView()
    {
        bool capExists = _captain != null;
        _capExistsParent.SetActive(capExists);
        _capNotExistsParent.SetActive(!capExists);

        _capStateNotSavedParent.SetActive(!_capStateSaved);

        // Result and card are drawn only for an existing captain; otherwise only the placeholder
        // panel is shown.
        if (capExists)
        {
            UpdateResult();
            UpdateCaptain();
        }
    }

    void UpdateResult()
    {
        if (_resultParent == null)
        {
            return;
        }

        if (_resultCaptain == null)
        {
            _resultParent.SetActive(false);
            return;
        }

        _resultParent.SetActive(true);

        //Frag stars
        if (_fragParents != null)
        {
            for (int i = 0; i < _fragParents.Count; ++i)
            {
                // Activates the first frags star objects. Example: frags 2 with three stars turns
                // on stars 0 and 1 and hides star 2.
                _fragParents[i].SetActive(i < _resultCaptain.frags);
            }
        }

        if (_fragGrid != null)
        {
            // Stars that were just toggled are laid out again after a short delay, so the grid
            // packs only the active ones.
            MonoBehaviourInstance.RepositionAfterSmallDelay(_fragGrid);
        }


        if (_deadParent != null)
        {
            // The dead, alive and retreated markers are each tied to one state; a state not
            // matched leaves all three hidden.
            _deadParent.SetActive(_resultCaptain.state == MissionLordState.DESTROYED);
        }

        if (_aliveParent != null)
        {
            _aliveParent.SetActive(_resultCaptain.state == MissionLordState.SURVIVED);
        }

        if (_retreatedParent != null)
        {
            _retreatedParent.SetActive(_resultCaptain.state == MissionLordState.RETREATED);
        }


        if (_lostMinibots != null)
        {
            _lostMinibots.text = _resultCaptain.spent.minibots.ToString();
        }

        if (_lostShells != null)
        {
            _lostShells.text = _resultCaptain.spent.shells.ToString();
        }

        if (_gainedXP != null)
        {
            _gainedXP.text = "+" + _resultCaptain.ernedExp;
        }
    }

    void UpdateCaptain()
    {
        if (_captainView == null)
        {
            // The card is created once under this object and reused on later Show calls. A prefab
            // without a CaptainView leaves it null, and the next check stops.
            _captainView = NGUITools.AddChild(gameObject, _captainPrafab, false).GetComponent<CaptainView>();
        }
        if (_captainView == null)
        {
            return;
        }

        _captainView.gameObject.SetActive(true);
        _captainView.SetObservedCaptain(_captain);
        // Switches the card to its in-mission presentation after it is bound to the captain.
        _captainView.SetInMission();
    }






    public void OnSpentPressed()
    {
        // Opens the used-weapons popup with the captain's spent container; this needs a mission
        // result captain.
        UsedWeaponsPopup.Show(_resultCaptain.spent.SpentContainer, true);
    }



    public void SetNeirbours(List<LordInfo> caps)
    {
        // Does nothing until a card has been created, which happens only after Show with a
        // non-null captain.
        if (_captainView == null)
        {
            return;
        }
        _captainView.SetNeirbours(caps);
    }

    #endregion
    

}
