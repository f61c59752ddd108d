/*
 * Wraps the name-change price settings from the given data and exposes the most recently
 * constructed config through the static Instance.
 */
using UnityEngine;
using Astrolords.Datatypes;
using AstroLords.Domain;
using Assets.Scripts.Clean.Configuration;

public class ConfigUserName : BaseDataConfigInfo
{
	public static ConfigUserName Instance { get; private set; }

	public ChangeNamePriceConfig ChangeNameConfig { get; private set; }

	public ConfigUserName(CommandData data) : base(data)
	{
		Instance = this;

		ChangeNameConfig = new ChangeNamePriceConfig(data);
	}

}
