/*
 * Holds the bindable state of the trade screen: the selected base and its market, a per-base
 * market cache, slot counts and limits, the product list, and the selected resource with its
 * display name and sprite. Stored properties save the value, then call Binding.dataModelChanged
 * with the property name, and three BindingProperty wrappers expose CurrentMarket,
 * InitialLotsLimit and CurrentProducts through getter and setter delegates. PlayerBases,
 * InitialLotsLimit and Config are computed on read, and their setters discard values. Server data
 * arrives through ApplyDataToMarkets, which routes each entry to the cached MarketData for its
 * base id.
 */
using UnityEngine;
using System.Collections.Generic;
using AstroLords.Domain;
using AstroLords.Domain.OortCloud;
using AstroLords.Domain.Base;
using AstroLords.UI;
using AstroLords.UI.Oort;
using AstroLords.Base;
using AstroLords.Player;
using AstroLords.Base.Buildings;
using AstroLords.Buffs;

[System.Serializable]
[Beebyte.Obfuscator.Skip]
public class TradeModel : IBindable, IModelBindable, IDealloc
{
	#region Bindings
	public readonly BindingProperty<MarketData> CurrentMarketProperty;
	public readonly BindingProperty<int> InitialLotsLimitProperty;
	public readonly BindingProperty<List<TradeProductInfo>> CurrentProductsProperty;
	#endregion

	private int _availiableExtraLots;
	private int _autoSlotsLimit;
	private EntityType _selectedResource;
	private Dictionary<long, MarketData> _marketsMap;

	/// <summary>
	/// The binding properties wrap this instance's own properties, so writes through them run the
	/// same setters and notifications.
	/// </summary>
	public TradeModel() : base()
	{
		CurrentMarketProperty = new BindingProperty<MarketData>(
			() => this.CurrentMarket,
			(value) => this.CurrentMarket = value
		);
		InitialLotsLimitProperty = new BindingProperty<int>(
			() => this.InitialLotsLimit,
			(value) => this.InitialLotsLimit = value
		);
		CurrentProductsProperty = new BindingProperty<List<TradeProductInfo>>(
			() => this.CurrentProducts,
			(value) => this.CurrentProducts = value
		);
		_marketsMap = new Dictionary<long, MarketData>();
	}   //------------------------------------------------
	
	/// <summary>
	/// After this, getMarketByBase returns null and ApplyDataToMarkets skips every entry. The
	/// CurrentMarket setter still notifies bindings of the null.
	/// </summary>
	public void Dealloc()
	{
		_marketsMap.Clear();
		_marketsMap = null;
		CurrentMarket = null;
	}	//------------------------------------------------

	#region data properties
	[Bindable]
	public virtual MarketData CurrentMarket
	{
		get
		{
			return _CurrentMarket;
		}
		set
		{
			_CurrentMarket = value;
			Binding.dataModelChanged(this, "CurrentMarket");
		}
	}	//------------------------------------------------


	/// <summary>
	/// Built anew on every read, one ExtendedBaseInfo per base of BaseView2.ShownPlayer.
	/// </summary>
	[Bindable]
	public virtual List<ExtendedBaseInfo> PlayerBases
	{
		get
		{
			List<ExtendedBaseInfo> res = new List<ExtendedBaseInfo>();

			foreach(IReadonlyBaseModel baseModel in BaseView2.ShownPlayer.Bases)
			{
				IReadonlySwitchableBuildingModel marketModel = baseModel.GetBuildingByType(EntityType.Market) as IReadonlySwitchableBuildingModel;

				var baseInfo = new ExtendedBaseInfo(baseModel);

				res.Add(baseInfo);
			}

			return res;
		}
		set{}
	}	//----------------------------------------------

	[Bindable]
	public virtual ExtendedBaseInfo CurrentBase
	{
		get
		{
			return _CurrentBase;
		}
		set
		{
			_CurrentBase = value;
			Binding.dataModelChanged(this, "CurrentBase");
		}
	}	//------------------------------------------------

	/// <summary>
	/// Computed on each read by TradeController.GetLotsLimit for the shown player and the current
	/// base, and 0 while no base is selected.
	/// </summary>
	[Bindable]
	public virtual int InitialLotsLimit
	{
		get
		{
			return (CurrentBase == null)?
								0
							:
								TradeController.GetLotsLimit(BaseView2.ShownPlayer.Id, CurrentBase.id);
		}
		set
		{
		}
	}	//------------------------------------------------

	[Bindable]
	public virtual int AvailiableExtraLots
	{
		get
		{
			return _availiableExtraLots;
		}
		set
		{
			_availiableExtraLots = value;
			Binding.dataModelChanged(this, "AvailiableExtraLots");
		}
	}	//------------------------------------------------


	[Bindable]
	public virtual int AutoSlotsLimit
	{
		get
		{
			return _autoSlotsLimit;
		}
		set
		{
			_autoSlotsLimit = value;
			Binding.dataModelChanged(this, "AutoSlotsLimit");
		}
	}	//------------------------------------------------

	[Bindable]
	public virtual int AutoSlotsCount
	{
		get
		{
			return _AutoSlotsCount;
		}
		set
		{
			_AutoSlotsCount = value;
			Binding.dataModelChanged(this, "AutoSlotsCount");
		}
	}	//------------------------------------------------


	[Bindable]
	public virtual int SellingSlotsCount
	{
		get
		{
			return _SellingSlotsCount;
		}
		set
		{
			_SellingSlotsCount = value;
			Binding.dataModelChanged(this, "SellingSlotsCount");
		}
	}	//------------------------------------------------

	[Bindable]
	public virtual int LocalMarketLotsCount
	{
		get
		{
			return _LocalMarketLotsCount;
		}
		set
		{
			_LocalMarketLotsCount = value;
			Binding.dataModelChanged(this, "LocalMarketLotsCount");
		}
	}	//------------------------------------------------

	[Bindable]
	public virtual int GlobalMarketLotsCount
	{
		get
		{
			return _GlobalMarketLotsCount;
		}
		set
		{
			_GlobalMarketLotsCount = value;
			Binding.dataModelChanged(this, "GlobalMarketLotsCount");
		}
	}	//------------------------------------------------

	/// <summary>
	/// Always the shared MarketConfig.Instance.
	/// </summary>
	[Bindable]
	public virtual MarketConfig Config
	{
		get
		{
			return MarketConfig.Instance;
		}
		set
		{
		}
	}	//------------------------------------------------
	#endregion

	[Bindable]
	public virtual List<TradeProductInfo> CurrentProducts
	{
		get
		{
			return _CurrentProducts;
		}
		set
		{
			_CurrentProducts = value;
			Binding.dataModelChanged(this, "CurrentProducts");
		}
	}	//------------------------------------------------

	/// <summary>
	/// Setting the resource also derives its sprite name and its localized title, whose key is
	/// built as weapons_{entity name}_TITLE. Those two setters notify before selectedResource
	/// itself does.
	/// </summary>
	[Bindable]
	public virtual EntityType selectedResource
	{
		get{ return _selectedResource;}
		set
		{
			_selectedResource = value;

			selectedResourceSpriteName = AtlasManager.GetEntityPicName(value);

			string resName = string.Format("weapons_{0}_TITLE", Entity.EntityTypeToName(value));
			selectedResourceLocalizedName = AstroLordsLocalization.getValue(resName);

			Binding.dataModelChanged(this, "selectedResource");
		}
	}	//------------------------------------------------

	[Bindable]
	public virtual string selectedResourceSpriteName
	{
		get{ return _selectedResourceSpriteName;}
		set
		{
			_selectedResourceSpriteName = value;
			Binding.dataModelChanged(this, "selectedResourceSpriteName");
		}
	}	//------------------------------------------------

	[Bindable]
	public virtual string selectedResourceLocalizedName
	{
		get{ return _selectedResourceLocalizedName;}
		set
		{
			_selectedResourceLocalizedName = value;
			Binding.dataModelChanged(this, "selectedResourceLocalizedName");
		}
	}	//------------------------------------------------
	
	
	[Bindable]
	public virtual string currentBaseSpriteName
	{
		get{ return _currentBaseSpriteName;}
		set
		{
			_currentBaseSpriteName = value;
			Binding.dataModelChanged(this, "currentBaseSpriteName");
		}
	}	//------------------------------------------------

	[Bindable]
	public virtual bool IsAllProductFilterEnabled
	{
		get{ return _IsAllProductFilterEnabled;}
		set
		{
			_IsAllProductFilterEnabled = value;
			Binding.dataModelChanged(this, "IsAllProductFilterEnabled");
		}
	}	//------------------------------------------------


	/// <summary>
	/// Creates a new collection scoped to the current base id on each read, so CurrentBase must be
	/// set.
	/// </summary>
	public PredicatesCollection CurrBaseMacrosContainer
	{
		get
		{
			return new PredicatesCollection().AddBaseId(CurrentBase.id);
		}
	}

	//------------------------------------------------
	public int getMarketCapacityBySelectedResource()
	{
		// Capacity comes from the category of selectedResource, not the resource itself, for the
		// shown player's current base; CurrentBase must be non-null.
		return TradeController.GetLotCapacity(BaseView2.ShownPlayer.Id, CurrentBase.id, Entity.EntityTypeToCategory(selectedResource));
	}	//------------------------------------------------

	/// <summary>
	/// Creates an empty MarketData the first time a base id is requested, so repeated calls return
	/// the same instance. Returns null only after Dealloc.
	/// </summary>
	public MarketData getMarketByBase(long baseId)
	{
		if(_marketsMap == null)
		{
			return null;
		}

		if(!_marketsMap.ContainsKey(baseId))
		{
			_marketsMap.Add(baseId, new MarketData());
		}

		return _marketsMap[baseId];
	}	//------------------------------------------------

	/// <summary>
	/// Expects a "data" array of per-base entries, each carrying a baseId. Each entry updates the
	/// cached market for its base, creating it if needed, so a base listed twice gets both entries
	/// applied in order.
	/// </summary>
	public void ApplyDataToMarkets(Astrolords.Datatypes.CommandData commandData)
	{
		var marketsData = commandData.GetArray("data");

		MarketData currMarket;

		foreach(Astrolords.Datatypes.CommandData marketData in marketsData)
		{
			currMarket = getMarketByBase(marketData.GetInt("baseId"));
			if(currMarket != null)
			{
				currMarket.ApplyCommandData(marketData);
			}
		}
	}	//------------------------------------------------

	/// <summary>
	/// Appends the element to the list for its type, creating the list on first use, so lots keep
	/// insertion order within each entity type.
	/// </summary>
	public void AddElementToMap<T>(Dictionary<EntityType, List<T>> outMap, T element, EntityType type) where T : BaseTradeLotInfo
	{
		if(!outMap.ContainsKey(type))
		{
			outMap.Add(type, new List<T>());
		}
		outMap[type].Add(element);
	}	//------------------------------------------------

#region Private vars
	/// <summary>
	/// These are backing fields for the notifying properties above; writing them directly skips
	/// Binding.dataModelChanged.
	/// </summary>
	private MarketData _CurrentMarket;
	private ExtendedBaseInfo _CurrentBase;
	private int _AutoSlotsCount;
	private int _SellingSlotsCount;
	private int _LocalMarketLotsCount;
	private int _GlobalMarketLotsCount;
	private List<TradeProductInfo> _CurrentProducts;
	private string _selectedResourceSpriteName;
	private string _selectedResourceLocalizedName;
	private string _currentBaseSpriteName;
	private bool _IsAllProductFilterEnabled;
#endregion
}
