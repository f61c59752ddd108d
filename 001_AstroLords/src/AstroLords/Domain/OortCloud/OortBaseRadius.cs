/*
 * Holds a radius together with a boolean flag, both set through the constructor.
 */
namespace AstroLords.Domain.OortCloud
{
    public class OortBaseRadius
    {
        public bool isNube;
        public float radius;

        public OortBaseRadius(bool isNube, float radius)
        {
            this.isNube = isNube;
            this.radius = radius;
        }
    }
}
