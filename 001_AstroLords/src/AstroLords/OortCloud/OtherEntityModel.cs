/*
 * Oort model of type NOTHING that carries only a name, which SectorEntity uses as its config name
 * override. Its location is a new origin point on each read. Equality is by reference, so two
 * instances with the same name never match.
 */
using static ListUtils;
namespace AstroLords.OortCloud
{
    public class OtherEntityModel : OortEntityModel, IUpdatableListItem
    {
        private string _name;
        public OtherEntityModel(string name) : base(Domain.OortCloud.OortEntityType.NOTHING)
        {
            _name = name;
        }

        public override Base.IReadonlyOortLocationModel Coo
        {
            get { return new Base.OortLocationModel(0, 0); }
        }

        public override bool IsMultiplayerContent
        {
            get { return false; }
        }

        public override bool Equals(object obj)
        {
            return this == obj;
        }

        public override string NameInConfig
        {
            get { return _name; }
        }

        public override void UpdateFrom(ListUtils.IUpdatableListItem updatedItem)
        {
            UnityEngine.Debug.LogError("Not implemented");
        }
    }
}
