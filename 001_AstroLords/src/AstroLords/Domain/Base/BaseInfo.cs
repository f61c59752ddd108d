/*
 * Holds a base's id, index, name, type and location, and reads and writes them as CommandData. Two
 * display locations sit beside the real one. ShownLocationInfo swaps in a random decoy when the
 * science service reports isOwnNube, except for alien bases. ShownLocation returns an override set
 * through SetLocation or SetShownLocation and falls back to the real location. ApplyCommandData
 * only overwrites fields whose keys are present, so it can apply partial updates, and each new
 * location from it or from SetLocation(BaseLocationInfo) draws a fresh decoy.
 */
using System;
using static Assets.Scripts.Clean.Configuration.BasesConfig;
using Astrolords.Datatypes;
using AstroLords.Base;
using AstroLords.Base.Buildings;
using AstroLords.Services;
using AstroLords.Commands;

namespace AstroLords.Domain.Base
{
    public class BaseInfo : DomainObject, ICommandAdapter
    {

        public long id;
        public int index;
        BaseType _type;
        
        public BaseInfo(string name, long id)
        {
            this.name = name;
            this.id = id;
        }

        [Obsolete]
        public BaseInfo(IReadonlyBaseModel baseModel) : this(
            baseModel.Id, 
            baseModel.Index,
            baseModel.Name, 
            baseModel.Type, 
            new BaseLocationInfo(
                baseModel.Location.Longitude,
                baseModel.Location.Latitude
            ))
        {
        }
		
		public BaseInfo (long id, int index, string name, BaseType type, BaseLocationInfo locationInfo) {
			this.id = id;
			this.index = index;
			this.name = name;
			Type = type;
			this.locationInfo = locationInfo;
		}

        public BaseInfo(CommandData data) 
		{
            ApplyCommandData(data);
		}

	    public virtual BaseType Type
	    {
	        get
	        {
	            return this._type;
	        }
	        set
	        {
	            this._type = value;
	        }
	    }

	    /// <summary>
	    /// Decoy location used by ShownLocationInfo.
	    /// </summary>
	    BaseLocationInfo _nubeLocationInfo;

        public virtual BaseLocationInfo ShownLocationInfo
        {
            get
            {
                if (!BaseService<ScienceService>.instance.isOwnNube || Type == BaseType.ALIEN)
                {
                    return this.locationInfo;
                }
                else
                {
                    // Created on first read when no location update has drawn one yet, e.g. for a
                    // base built by the constructors that take a location directly.
                    if (_nubeLocationInfo == null)
                    {
                        GenerateNewNubeLocationInfo();
                    }

                    return _nubeLocationInfo;
                }
            }
        }

        string _name;
        BaseLocationInfo _locationInfo;

        protected virtual BaseLocationInfo locationInfo
        {
            get { return _locationInfo; }
            set { _locationInfo = value; }
        }

        public string GetFormattedLocationInfo()
        {
            // A base at exactly 0,0 counts as in the Kuiper belt and shows no coordinates.
            if (IsInKuiperBelt) return string.Empty;

            return locationInfo.getFormatedLocation;
        }

        public bool IsInKuiperBelt
        {
            get
            {
                return (locationInfo.longitude == 0 && locationInfo.latitude == 0);
            }
        }

        /// <summary>
        /// Builds a new model from the current coordinates on each read, so changes to the returned
        /// model do not reach this base.
        /// </summary>
        public IReadonlyOortLocationModel Location
        {
            get
            {
                return new OortLocationModel(this.longitude, this.latitude);
            }
        }

        public virtual void ApplyCommandData(CommandData data)
        {
            // id is read with GetInt and widened to long.
            if (data.ContainsKey("id"))
            {
                id = data.GetInt("id");
            }
            if (data.ContainsKey("type"))
            {
                Type = EnumUtils.parse<BaseType>(data.GetInt("type"));
            }

            if (data.ContainsKey("name"))
            {
                name = data.GetString("name");
            }

            if (data.ContainsKey("index"))
            {
                index = data.GetInt("index");
            }

            if (data.ContainsKey("location"))
            {
                // A location update also redraws the decoy, so the shown decoy moves whenever the
                // real location changes.
                locationInfo = new BaseLocationInfo(data.GetCommandData("location"));

                GenerateNewNubeLocationInfo();
            }
        }

        private void GenerateNewNubeLocationInfo()
        {
            // The decoy longitude is a whole number from -180 to 179, because the int overload of
            // UnityEngine Random.Range excludes its maximum. The latitude is always 10.
            _nubeLocationInfo = new BaseLocationInfo(UnityEngine.Random.Range(-180, 180), 10);
        }

        public BaseInfo Clone()
        {
            // Round-trips through commandData, which omits index and the shown-location override.
            // The clone therefore has index 0, no override and a newly drawn decoy.
            return new BaseInfo(commandData);
        }

        /// <summary>
        /// Builds a fresh CommandData on each read. Location is written only when one is set.
        /// </summary>
        public CommandData commandData
        {
            get
            {
                CommandData data = new CommandData();
                data.SetString("name", name);
                data.SetLong("id", id);
                data.SetInt("type", (int)Type);
                if (locationInfo != null)
                {
                    data.SetCommandData("location", locationInfo.commandData);
                }

                return data;
            }
        }

	    public float longitude {
            get { return locationInfo.longitude; }
		}

		public float latitude {
            get { return locationInfo.latitude; }
		}
		
		public virtual string name
        {
            get
            {
                return _name;
            }
            set
            {
                _name = value;
            }
		}

        /// <summary>
        /// Returns the stored name directly, bypassing overrides of name such as the localised one
        /// in EmptyBaseInfo.
        /// </summary>
        public string originalName
        {
            get { return _name; }
        }
        
        public string icon {
            get { return AtlasManager.GetBaseIconPicName(this.Type); }
        }

        public virtual bool IsOwn {
            get {
                return true;
            }
        }

        public void SetLocation(BaseInfo baseInfo)
        {
            // Shares the other base's location objects instead of copying them, and takes over its
            // decoy so both bases show the same place.
            locationInfo = baseInfo.locationInfo;
            _nubeLocationInfo = baseInfo._nubeLocationInfo;
        }

        public void SetLocation(BaseLocationInfo location)
        {
            locationInfo = location;
            GenerateNewNubeLocationInfo();
        }

        /// <summary>
        /// Also sets the shown-location override. The decoy is not redrawn here.
        /// </summary>
        public void SetLocation(IReadonlyOortLocationModel location)
        {
            locationInfo = new BaseLocationInfo(location.Longitude, location.Latitude);
            _shownLocation = location.Clone();
        }

        public virtual bool RadarCanBeShown
        {
            get
            {
                return false;
            }
        }

        OortLocationModel _shownLocation;

        public IReadonlyOortLocationModel ShownLocation
        {
            get
            {
                // With no override set, the real location is shown.
                if (_shownLocation == null)
                {
                    return Location;
                }

                return _shownLocation;
            }
        }

        public void SetShownLocation(IReadonlyOortLocationModel location)
        {
            _shownLocation = location.Clone();
        }
    }
}
