/*
 * Wraps a base weapon description as a storage slot through the StorageSlot constructor.
 */
using Astrolords.Datatypes;
using Assets.Scripts.Datatypes;

namespace AstroLords.Domain
{
    public class StarbaseWeaponInfo : StorageSlot {
    
    
        public StarbaseWeaponInfo(BaseWeaponInfo info) : base(info){
        }
    }
}
