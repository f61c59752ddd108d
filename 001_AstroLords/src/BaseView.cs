/*
 * Defines what a scene view must provide to BaseTypeSceneController, which serializes it as a
 * field. The controller calls Dealloc when disabled, and when closing it deactivates and destroys
 * each GameObject the view lists.
 */
using UnityEngine;

using System;

using AstroLords.Domain;
using AstroLords.Domain.Missions;
using Assets.Scripts.AstroLords.Configs;

using AstroLords.UI;
using AstroLords.UI.Popups;
using AstroLords.Base;
using Assets.Scripts.AstroLords.Server;
using Assets.Scripts.AstroLords.Server.Requests;
using AstroLords.CommandCenter;
using Assets.Scripts.AstroLords.Config;
using AstroLords.Player;
using AstroLords.Config;
using AstroLords.Visual;

using Zalderex.GameServices.AchievementService.Tasks;
using Assets.Scripts.GA;
using Assets.Scripts.FacebookHelpers;
using Zalderex.GameServices.AchievementService;
using AstroLords.Player.CheatEditor;
using AstroLords.Explorer;

[Serializable]
public abstract class BaseView
{    
	public abstract void Dealloc();

	/// <summary>
	/// Must not return null, because OnClose iterates the array directly.
	/// </summary>
	public abstract GameObject[] getViewObjects { get; }
}
