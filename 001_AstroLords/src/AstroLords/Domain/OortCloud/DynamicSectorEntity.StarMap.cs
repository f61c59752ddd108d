using AstroLords.UI.Oort;

namespace AstroLords.Domain.OortCloud
{
    public partial class DynamicSectorEntity
    {
        /// <summary>
        /// What the star map shows the entity as. By default it follows the entity type; nebulae,
        /// trade stations and asteroids name their own.
        /// </summary>
        public virtual StarMapEntity starMapType
        {
            get { return OortUtils.starMapEntityByEntity(type); }
        }
    }
}
