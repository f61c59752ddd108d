/*
 * Holds the state of the transportation popup: the list of bases, the chosen source and
 * destination, and one TransportationData for each of six entity types. Setting either base
 * records its id in AppGlobalVariables and sets its sprite name. It then rebuilds all six entries
 * through UpdateAllResources, which keeps each previous choice, capped to the new source stock.
 * Rebuilt entries start with zero tax, so HandleTax has to run again after any base change.
 * getSendingResources returns either the cyborg group or the resource group, as isTransportCyborgs
 * selects, without the zero amounts.
 */
using System;
using System.Collections.Generic;
using AstroLords.Base;
using AstroLords.Domain;
using AstroLords.Domain.Config;
using AstroLords.Domain.Missions;
using AstroLords.Player;
using Assets.Scripts.AstroLords.Config;
using UnityEngine;

namespace AstroLords.UI.Base.Domain
{
    public sealed class TransportationPopUpData 
    {
        private const string BASE_TYPE_PICTURE_LOCALIZATION_FORMAT = "Asteroids_{0}_PICTURE";

        private IReadonlyBaseModel _currentSourceBase;
        private IReadonlyBaseModel _currentDestinationBase;

        public List<IReadonlyBaseModel> AllBases { get; set; }

        public List<IReadonlyBaseModel> AllDestinationBases
        {
            get
            {
                // Works on a copy so AllBases itself is never changed by removing the source.
                List<IReadonlyBaseModel> destinationBases = new List<IReadonlyBaseModel>(AllBases);

                foreach (var b in destinationBases)
                {
                    if (CurrentSourceBase.Id == b.Id)
                    {
                        destinationBases.Remove(b);
                        // The break right after Remove is required: continuing a foreach over a
                        // list just modified would throw.
                        break;
                    }
                }

                // This getter has a side effect. If the destination is no longer a candidate, for
                // example it became the source, the first remaining base is assigned, and that
                // rebuilds every entry.
                if (!destinationBases.Contains(CurrentDestinationBase))
                {
                    CurrentDestinationBase = destinationBases[0];
                }
                return destinationBases;
            }
        }

        public IReadonlyBaseModel CurrentSourceBase
        {
            get { return _currentSourceBase; }
            set
            {
                // The field is assigned before UpdateAllResources reads it. During construction,
                // the rebuild is skipped until both bases are set.
                this._currentSourceBase = value;
                AppGlobalVariables.LastSourceBaseInTransportationPopup = this._currentSourceBase.Id;
                SourceBaseSpriteName = AstroLordsLocalization.getFormat(BASE_TYPE_PICTURE_LOCALIZATION_FORMAT, value.Type);
                UpdateAllResources();
            }
        }

        public IReadonlyBaseModel CurrentDestinationBase
        {
            get { return _currentDestinationBase; }
            set
            {
                this._currentDestinationBase = value;
                AppGlobalVariables.LastDestinationBaseInTransportationPopup = this._currentDestinationBase.Id;
                DestinationBaseSpriteName = AstroLordsLocalization.getFormat(BASE_TYPE_PICTURE_LOCALIZATION_FORMAT, value.Type);
                UpdateAllResources();
            }
        }

        public TransportationData MineralsData;
        public TransportationData MicrochipsData;
        public TransportationData MinibotsData;
        public TransportationData WorkersData;
        public TransportationData PilotsData;
        public TransportationData SpiesData;

        public DateTime arrivalTime;
        public long Duration;
        public float   tax;

        public string SourceBaseSpriteName;
        public string DestinationBaseSpriteName;

        public bool isTransportCyborgs;

        public TransportationPopUpData(List<IReadonlyBaseModel> allBases)
        {
            AllBases = allBases;

            IReadonlyBaseModel sourceBase = null, destinationBase = null;
            foreach (var readonlyBaseModel in allBases)
            {
                // The source is the base whose id matches BaseView2.ShownBaseId; if several match,
                // the last one wins.
                if (readonlyBaseModel.Id == BaseView2.ShownBaseId)
                {
                    sourceBase = readonlyBaseModel;
                }                
            }

            // The destination is the last base in the list that is not the source. If no shown
            // base was found, the source is null and the destination is simply the last base.
            foreach (var readonlyBaseModel in allBases)
            {
                if (readonlyBaseModel != sourceBase)
                {
                    destinationBase = readonlyBaseModel;
                }                
            }

            if (null != sourceBase && null != destinationBase)
            {
                CurrentSourceBase = sourceBase;
                CurrentDestinationBase = destinationBase;
            }
            else
            {
                // The fallback takes the first two bases, so the list needs at least two entries.
                CurrentSourceBase = allBases[0];
                CurrentDestinationBase = allBases[1];
            }
        }

        public void Dealloc()
        {
            // AllBases is the same list object passed to the constructor, so Clear empties the
            // caller's list as well.
            AllBases.Clear();
            AllBases = null;
            _currentSourceBase = null;
            _currentDestinationBase = null;
        }

        public TransportationData GetTransportationDataByEntityType(EntityType type)
        {
            switch (type)
            {
                case EntityType.Minerals:
                    return this.MineralsData;

                case EntityType.Microchip:
                    return this.MicrochipsData;

                case EntityType.Minibot:
                    return this.MinibotsData;

                case EntityType.Worker:
                    return this.WorkersData;

                case EntityType.Pilot:
                    return this.PilotsData;

                case EntityType.Spy:
                    return this.SpiesData;

                // Types without an entry in this popup yield null.
                default:
                    return null;
            }
        }

        /// <summary>
        /// These are the raw chosen amounts, before tax.
        /// </summary>
        public List<ResourceInfo> GetResourcesToSend()
        {
            return new List<ResourceInfo>
            {
                new ResourceInfo(MineralsData.type, MineralsData.currentQuantity),
                new ResourceInfo(MicrochipsData.type, MicrochipsData.currentQuantity),
                new ResourceInfo(MinibotsData.type, MinibotsData.currentQuantity)
            };
        }

        public List<ResourceInfo> GetCyborgsToSend()
        {
            return new List<ResourceInfo> 
            {
                new ResourceInfo(WorkersData.type, WorkersData.currentQuantity),
                new ResourceInfo(PilotsData.type,  PilotsData.currentQuantity),
                new ResourceInfo(SpiesData.type,   SpiesData.currentQuantity)
            };
        }

        public List<ResourceInfo> getSendingResources
        {
            get
            {
                List<ResourceInfo> sendingResources = isTransportCyborgs ? GetCyborgsToSend() : GetResourcesToSend();

                // Iterates backwards so that RemoveAt does not shift indexes not yet visited.
                // Quantities 0, 5, 0 leave a single entry of 5.
                for (int i = sendingResources.Count - 1; i >= 0; i--)
                {
                    if (sendingResources[i].quantity <= 0)
                    {
                        sendingResources.RemoveAt(i);
                    }
                }
                return sendingResources;
            }
        }

        public long GetTravelingTime()
        {
            string sourceBaseId = StringUtils.keyByParams(CurrentSourceBase.Id, CurrentDestinationBase.Id);
            string destinationBaseId = StringUtils.keyByParams(CurrentDestinationBase.Id, CurrentSourceBase.Id);

            long time, fee;
            // Only the travel time is used; the fee returned alongside it is discarded.
            MissionPriceCalculator.GetMissionPrice(CurrentSourceBase.Id, CurrentDestinationBase.Location, MissionType.CYBORGS_TRANSPORTATION, null, false, out time, out fee);            
            return time;
        }

        /// <summary>
        /// The tax is zero when the destination lies within the source's radar coverage,
        /// (RadarRadius + 0.5) × 2 × the sector radius. Otherwise the distance is divided by π ×
        /// the Oort cloud radius, clamped to 0..1 and scaled by the configured transportation tax.
        /// A distance of half that span gives half the configured tax.
        /// </summary>
        private static float GetTransportationTax(IReadonlyBaseModel source, IReadonlyBaseModel destination)
        {
            var distance = GeometryUtils.distanceBetweenLocations(source.Location, destination.Location, OortCloudConfig.Instance.oortCloudRadius);
            var radius = 2 * StarbaseConfig.Instance.radarSectorRadiusInKm;
            var sourceRadius = (source.Starbase.RadarRadius + 0.5f) * radius;

            if (sourceRadius >= distance)
                return 0;

            var sectorRadius = Mathf.PI * OortCloudConfig.Instance.oortCloudRadius;
            return Mathf.Clamp01(distance / sectorRadius) * MissionConfig.Instance.transportationTax;
        }

        /// <summary>
        /// Gives all six entries the same rate, and always returns true.
        /// </summary>
        public bool HandleTax()
        {
            float tax = GetTransportationTax(CurrentSourceBase, CurrentDestinationBase);
            this.MineralsData.tax = tax;
            this.MinibotsData.tax = tax;
            this.MicrochipsData.tax = tax;
            this.WorkersData.tax = tax;
            this.PilotsData.tax = tax;
            this.SpiesData.tax = tax;
            return true;
        }

        public void UpdateAllResources()
        {
            // Returns early while the constructor has set only one of the two bases.
            if (_currentDestinationBase == null || _currentSourceBase == null)
                return;

            this.MineralsData = CreateResource(EntityType.Minerals, this.MineralsData);
            this.MicrochipsData = CreateResource(EntityType.Microchip, this.MicrochipsData);
            this.MinibotsData = CreateResource(EntityType.Minibot, this.MinibotsData);
            this.WorkersData = CreateResource(EntityType.Worker, this.WorkersData);
            this.PilotsData = CreateResource(EntityType.Pilot, this.PilotsData);
            this.SpiesData = CreateResource(EntityType.Spy, this.SpiesData);
        }

        private TransportationData CreateResource(EntityType type, TransportationData prevData)
        {
            int currQuantity = _currentSourceBase.EntitiesCountOnBase(type);
            int destQuantity = _currentDestinationBase.EntitiesCountOnBase(type);

            // Workers consumed on the source base are not sendable: 12 workers with a consumption
            // of 5 leave 7, and the result never drops below 0. Consumption is read from the
            // current player's base model, not from the readonly source model.
            if (type == EntityType.Worker)
            {
                int workerConsumption = PlayerModel.CurrPlayer.GetBaseModel(this.CurrentSourceBase.Id).WorkersConsumption;
                currQuantity -= workerConsumption;
                currQuantity = System.Math.Max(0, currQuantity);
            }

            // The previous choice is carried over, so switching bases keeps the user's amounts
            // where the new stock allows.
            var lastValue = 0;
            if (prevData != null)
            {
                lastValue = prevData.currentQuantity;
            }

            return new TransportationData(type, currQuantity, destQuantity, lastValue);
        }
    }
}
