/*
 * An empty view type that derives from OortEntityView and has only a parameterless constructor.
 */
using AstroLords.Base;
using AstroLords.Domain.Missions;
using AstroLords.Domain.OortCloud;
using AstroLords.Observers;
using UnityEngine;

namespace AstroLords.OortCloud
{
	public class MissionView2 : OortEntityView
	{
		public MissionView2 ()
		{
		}
	}
}
