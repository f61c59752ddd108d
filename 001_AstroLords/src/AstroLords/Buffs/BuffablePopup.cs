/*
 * Popup that lists one or more buffable numbers, each with its title, in a table of BuffableView
 * rows. The static Show methods open the "General/BuffablePopup" prefab through PopUpController
 * and hand it the data. Init then sizes the row list to match the dictionary and fills the rows in
 * enumeration order. When the popup is opened with ownBuffables set, it takes ownership of the
 * shown numbers and destroys them once it is disabled.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using AstroLords.Buffs;
using AstroLords.Domain;
using UnityEngine;

namespace AstroLords.Buffs {
    public class BuffablePopup : MonoBehaviour {
        [SerializeField]
        private UILabel _title;
        [SerializeField]
        private UILabel _description;
        [SerializeField]
        private GameObject _descriptionParent;
        [SerializeField]
        private BuffableView _buffablePrefab;
        [SerializeField]
        private UITable _buffablesParent;

        private bool _ownBuffables;
        private List<BuffableView> _shownBuffables = new List<BuffableView>();

        /// <summary>
        /// The single-number overload uses the localized name both as the popup title and as the
        /// row title, and passes an empty description, which hides the description block.
        /// </summary>
        public static void Show(BuffableNumber buffable, bool ownBuffables) {
            string buffableName = AstroLordsLocalization.getValue(buffable.Name);
            string title = buffableName;
            string description = string.Empty;
            Dictionary<BuffableNumber, string> buffables = new Dictionary<BuffableNumber, string> { {buffable, buffableName} };
            Show(title, description, buffables, ownBuffables);
        }

        public static void Show(string title, string description, Dictionary<BuffableNumber, string> buffables, bool ownBuffables) {
            BuffablePopup popup = PopUpController.Instance.showPopUp("General/BuffablePopup").GetComponent<BuffablePopup>();
            popup.Init(title, description, buffables, ownBuffables);
        }

        /// <summary>
        /// The prefab sits inside the table, so it is hidden to keep it from showing as an extra
        /// row.
        /// </summary>
        private void Awake() {
            _buffablePrefab.gameObject.SetActive(false);
        }

        private void Init(string title, string description, Dictionary<BuffableNumber, string> buffables, bool ownBuffables) {
            _ownBuffables = ownBuffables;
            _title.text = title;
            _description.text = description;
            _descriptionParent.SetActive(!string.IsNullOrEmpty(description));
            // Grows or shrinks _shownBuffables to exactly buffables.Count views. The indexing loop
            // below relies on this to stay in range.
            AppUtils.AdjustViewsCount(_shownBuffables, _buffablesParent.gameObject, _buffablePrefab, buffables.Count, true, 0);
            int i = 0;
            foreach (var item in buffables) {
                _shownBuffables[i].Show(item.Key, item.Value);
                i++;
            }
            _buffablesParent.RepositionAfterSmallDelay();
        }

        public void OnClosePressed() {
            PopUpController.Instance.closePopup();
        }


        /// <summary>
        /// Runs on every disable, not only when the close button is pressed. DestroyBuffable clears
        /// each view's reference, so a repeated disable does not destroy the same number twice.
        /// </summary>
        private void OnDisable() {
            if (_ownBuffables) {
                foreach (BuffableView view in _shownBuffables) {
                    view.DestroyBuffable();
                }
            }
        }
    }
}
