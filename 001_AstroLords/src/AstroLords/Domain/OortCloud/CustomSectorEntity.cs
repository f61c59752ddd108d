/*
 * Sector entity whose 3D model comes from the nebula covering its sector. RadarSectorInfo assigns
 * nebulaContainer from that sector's dominant nebula, and the model, bundle and scale properties
 * read through it. With no container, model and bundle are null, scale is zero and isCustomModel
 * is false.
 */
using System;
using AstroLords.Configs;
using Astrolords.Datatypes;
using AstroLords.Domain.OortCloud;
using AstroLords.Services;
using AstroLords.UI.Oort;

namespace AstroLords.Domain.OortCloud
{
    public class CustomSectorEntity : SectorEntity
    {
        public NebulaContainer nebulaContainer = null;

        public CustomSectorEntity(CommandData data) : base(data)
        {
        }

        public CustomSectorEntity(OortEntityType type) : base(type)
        {
        }

        public string modelName
        {
            get { return nebulaContainer == null ? null : nebulaContainer.model; }
        }

        public string assetBundleName
        {
            get { return nebulaContainer == null ? null : nebulaContainer.assetBundleName; }
        }
        public float modelScale
        {
            get { return nebulaContainer == null ? 0 : nebulaContainer.modelScale; }
        }


        /// <summary>
        /// True only when a container is assigned and it names a non-empty model.
        /// </summary>
        public bool isCustomModel
        {
            get { return !String.IsNullOrEmpty(modelName); }
        }

        public override string description
        {
            get
            {
                return AstroLordsLocalization.getFormat("OortObjects_{0}_DESCRIPTION", base.description); 
            }
        }
    }
}
