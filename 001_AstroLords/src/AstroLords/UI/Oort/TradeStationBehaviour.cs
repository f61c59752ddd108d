/*
 * Holds the trade station given to a scene object and a diplomacy base info derived from it, which
 * other code reads back through baseInfo.
 */
using AstroLords.Domain.Base;
using AstroLords.Domain.OortCloud;
using AstroLords.Domain.Diplomacy;
using UnityEngine;

namespace AstroLords.UI.Oort
{
    public class TradeStationBehaviour : BaseBehaviour
    {
        [SerializeField] private ExtendedTBDragOrbit _dragOrbit;
        [SerializeField] private Vector3 _offset;        
        [SerializeField] private GameObject _objStationRadius;

        // Vars
        private TradeStationInfo _tradeStation;
        private DiplomacyBaseInfo _baseInfo;

        #region Common
        /// <summary>
        /// Adds nothing beyond the base initialisation.
        /// </summary>
        public override void Init()
        {
            base.Init();
        }
        #endregion

        #region Propertys
        /// <summary>
        /// Write-only; replaces the serialized orbit reference set in the inspector.
        /// </summary>
        public ExtendedTBDragOrbit dragOrbit
        {
            set { _dragOrbit = value; }
        }

        public TradeStationInfo tradeStation
        {
            // Rebuilds the base info on every assignment so the two stay in step; the station
            // itself is never read back, only its converted form.
            set 
            { 
                _tradeStation = value;
                _baseInfo = _tradeStation.ToBaseInfo();
            }
        }

        public DiplomacyBaseInfo baseInfo
        {
            get { return _baseInfo; }
        }
        #endregion
    }

}
