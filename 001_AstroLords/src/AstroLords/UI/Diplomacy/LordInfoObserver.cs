using AstroLords.UI.Missions;
using AstroLords.Domain;
using UnityEngine;

namespace AstroLords.UI.Diplomacy
{
    /// <summary>
    /// Captain row for a mission: minibot fill bar and selected or unselected button.
    /// </summary>
    public class LordInfoObserver : AstroLords.UI.BaseDataTypeObserverBehaviour<MissionLordAdapter>
    {
        [SerializeField]
        private GameObject _activeBtn;
        [SerializeField]
        private GameObject _inactiveBtn;
        [SerializeField]
        private UITiledSprite _progressSprite;
        public void UpdateLord(MissionLordAdapter lord)
        {
            DataHasChanged(".", lord);
        }


        protected override void DataHasChanged(string key, MissionLordAdapter data)
        {
            base.DataHasChanged(key, data);

            // Float division; a minibotLimit of zero gives infinity or NaN in the scale.
            float maxMinibotValue = (float)data.ship.getMinibotCurrent / (float)data.ship.minibotLimit;

            // 97 is the full bar width: 0.5 fill gives 48.5.
            _progressSprite.gameObject.transform.localScale = new Vector3(maxMinibotValue * 97f, 12, 1);

            _inactiveBtn.SetActive(!data.isSelected);
            _activeBtn.SetActive(data.isSelected);
        }

        void SwitchButtons(bool isActive)
        {
            // Both mark and unmark send the same message; the receiver decides which way to
            // toggle.
            this.SendMessageUpwards("OnLordBtnClick", this.GetData, SendMessageOptions.DontRequireReceiver);
        }



        public void MarkLord()
        {
            SwitchButtons(false);
        }

        public void UnmarkLord()
        {
            SwitchButtons(true);
        }

        public void OnGeneralClick()
        {
            // Cast throws unless the adapter is a LordInfo.
            CaptainPopup.ShowPopup((LordInfo)GetData);
        }



    }
}
