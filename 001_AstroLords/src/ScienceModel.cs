/*
 * Exposes science state to UI data binding. The scienceStore and findedBuffs setters store their
 * value and call Binding.dataModelChanged with the property name. allSciencesPointValue,
 * acceleratedScienceValue and isPremuim are computed on each read from the service, buffs and
 * premium services, and their setters ignore the value. The constructor wraps those three computed
 * values in BindingProperty objects that read through the getters.
 */
using System.Collections.Generic;

using AstroLords;
using AstroLords.Buffs;
using AstroLords.Configs;
using AstroLords.Domain;
using AstroLords.Domain.Account;
using AstroLords.Services;
using AstroLords.UI.Science;
using AstroLords.Premium;
using Assets.Scripts.Base.Logic;

using UnityEngine;

[System.Serializable]
[Beebyte.Obfuscator.Skip]
public class ScienceModel : IBindable, IModelBindable, IDealloc
{
    [SerializeField]
    private ScienceStorageInfo _scienceStore;
    public ScienceView view { get; set; }
    public AppFactory factory { get; set; }

    public ScienceModel()
    {
        allSciencesPointValueProperty = new BindingProperty<float> (
            () => allSciencesPointValue,
            (value) => { allSciencesPointValue = value; }
        );
        acceleratedScienceValueProperty = new BindingProperty<int>(
            () => acceleratedScienceValue,
            (value) => { acceleratedScienceValue = value; }
        );
        IsPremiumProperty = new BindingProperty<bool> (
            () => isPremuim,
            (value) => { isPremuim = value; }
        );
    }

    //--------------------------------------
    // ScienceStorageInfo
    //--------------------------------------
    [Bindable]
    public virtual ScienceStorageInfo scienceStore
    {
        get
        {
            return _scienceStore;
        }

        set
        {
            _scienceStore = value;
            Binding.dataModelChanged(this, "scienceStore");
        }
    }

    //--------------------------------------
    // allSciencesPointValue
    //--------------------------------------
    [Bindable]
    public virtual float allSciencesPointValue
    {
        get
        {
            // Read straight from the ScienceService singleton, so that service must exist when the
            // value is bound.
            return ScienceService.instance.allSciencesPointValue;
        }

        set
        {
        }
    }

    //--------------------------------------
    // findedBuffs
    //--------------------------------------
    private List<SortedBuffsContainer> _findedBuffs;

    [Bindable]
    public virtual List<SortedBuffsContainer> findedBuffs
    {
        get
        {
            return _findedBuffs;
        }

        set
        {
            _findedBuffs = value;
            Binding.dataModelChanged(this, "findedBuffs");
        }
    }

    
    //--------------------------------------
    // isAccelerateScience
    //--------------------------------------
    [SerializeField]
    private bool _isAccelerateScience;

    private bool _isAccelerateScience2;

    [Bindable]
    public virtual bool isAccelerateScience
    {
        get
        {
            return _isAccelerateScience2;
        }

        set
        {
            _isAccelerateScience2 = value;
            Binding.dataModelChanged(this, "isAccelerateScience");
        }
    }
    //--------------------------------------
    // acceleratedScienceValue
    //--------------------------------------
    [Bindable]
    public virtual int acceleratedScienceValue
    {
        get
        {
            // Sums the multipliers of premium-service buffs as whole percents, with 25 as the
            // floor. Example: one buff with 0.1 gives 10, which returns 25, while 0.5 gives 50.
            int percent = 0;
            List<Buff> list = AppUtils.getBuffsContainsName(ScienceConstants.kAccelerateScienceBuffName);
            foreach (Buff b in list)
            {
                if (b.Descriptor != null && b.Descriptor.descriptorType == EntityType.PremiumService)
                {
                    percent += (int)(b.Config.Multiplier * 100);
                }
            }
            return Mathf.Max(percent, 25);
        }

        set
        {
        }
    }

    public bool isStudiedScience(ScienceInfo science)
    {
        // Returns false when no store is set. Otherwise it compares the given science with the
        // studied one using ==.
        return (_scienceStore != null && _scienceStore.studiedScience == science);
    }

    //--------------------------------------
    // isPremuim
    //--------------------------------------
    [Bindable]
    public virtual bool isPremuim
    {
        get
        {
            PremiumService premiumService = BaseModel.PremiumServices.GetPremiumAccountOrSubscriptionService();
            // Premium counts only when a premium account or subscription service exists and its
            // DurablePremiumService view has not expired.
            if (premiumService == null || (premiumService as DurablePremiumService).Expired)
            {
                return false;
            }
            return true;
        }

        set
        {
        }
    }

    //--------------------------------------
    //  Cleanup
    //--------------------------------------
    public void Dealloc()
    {
    }
    public readonly BindingProperty<float> allSciencesPointValueProperty;
    public readonly BindingProperty<bool> IsPremiumProperty;
    public readonly BindingProperty<int> acceleratedScienceValueProperty;
}
