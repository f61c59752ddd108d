/*
 * Shows either the login panel or the language picker, deciding which once the master config is
 * available. If the config isn't parsed at Awake, initialization subscribes to the parse event and
 * unsubscribes itself when it runs. The picker shows only buttons whose language the master config
 * offers, and a click passes that language to the controller, which resumes any waiting login
 * flow, before switching to the login panel.
 */
using System.Collections.Generic;
using UnityEngine;
using Assets.Scripts.AstroLords.Config;

public class LoginLanguageSelectionView : MonoBehaviour
{
    [System.Serializable]
    public class SelectableLang
    {
        public string Lang;
        public GameObject Button;
    }

    [SerializeField] private GameObject _loginParent;
    [SerializeField] private GameObject _selectLangParent;
    [SerializeField] private UIGrid     _buttonsGrid;

    [SerializeField] private List<SelectableLang> _langs;

    void Awake()
    {
        // Both panels stay hidden until the language decision is made.
        _loginParent.SetActive(false);
        _selectLangParent.SetActive(false);

        if (ConfigMaster.Instance != null)
            InitView();
        else
            ConfigMaster.OnMasterConfigParsed += InitView;        
    }

    private void InitView()
    {
        // Unity's null comparison catches a view destroyed before the config event fired.
        if (this == null)
            return;

        ConfigMaster.OnMasterConfigParsed -= InitView;

        var loadedLang = LoginLanguageSelectionController.CalcLanguage();
        bool shouldSelectLang = string.IsNullOrEmpty(loadedLang);
        if (!shouldSelectLang)
            AppGlobalVariables.ClientLanguage = loadedLang;

        UpdateView(shouldSelectLang);
    }

    private void UpdateView(bool shouldSelectLang)
    {
        _loginParent.SetActive(!shouldSelectLang);
        _selectLangParent.SetActive(shouldSelectLang);

        if (shouldSelectLang)
        {
            foreach (var selectableLang in _langs)
            {
                bool active = ConfigMaster.Instance.GamePortalByLang.ContainsKey(selectableLang.Lang);
                selectableLang.Button.SetActive(active);
            }

            // Hidden buttons would leave gaps, so the grid is told to lay itself out again.
            _buttonsGrid.repositionNow = true;
        }
    }

    public void OnLangSelected(GameObject sender)
    {
        foreach (var selectableLang in _langs)
        {
            if (selectableLang.Button == sender)
            {
                OnLangSelected(selectableLang.Lang);
            }
        }
    }


    private void OnLangSelected(string lang)
    {
        LoginLanguageSelectionController.OnLangSelected(lang);
        UpdateView(false);
    }
}
