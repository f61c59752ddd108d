/*
 * Starbase equipment with a float radar radius, while the starbase's own RadarRadius is an int.
 */
using AstroLords.Domain;
using Astrolords.Datatypes;
using Assets.Scripts.Common;
using UnityEngine;
using AstroLords.Base.Buildings.Starbase;

namespace AstroLords.Base.Buildings.Starbase
{
    public interface IReadonlyStarbaseRadarModel : IReadonlyStarbaseEquipmentModel
    {
        float radarRadius { get; }
    }
}
