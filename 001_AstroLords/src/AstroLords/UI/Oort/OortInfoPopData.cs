/*
 * Bundles a scene transform, a camera and a sector entity set through the constructor; only the
 * transform can be reassigned later.
 */
using AstroLords.Domain.OortCloud;
using UnityEngine;

namespace AstroLords.UI.Oort
{
    public class OortInfoPopData
    {
        public Transform model;
        public readonly SectorEntity item;
        public readonly Camera camera;

        public OortInfoPopData(Transform model, Camera camera, SectorEntity item)
        {
            this.model = model;
            this.item = item;
            this.camera = camera;
        }
    }
}
