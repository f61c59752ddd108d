/*
 * Empty abstract base shared by domain records. Both constructors do nothing, so a CommandData
 * passed to the base is ignored.
 */
using AstroLords.Commands;
using Astrolords.Datatypes;
using UnityEngine;

namespace AstroLords.Domain
{
	public abstract class DomainObject
	{
		public DomainObject ()
		{
		}
		public DomainObject (CommandData data)
		{
		}

	}
}
