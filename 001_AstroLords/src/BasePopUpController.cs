/*
 * Contract for popup controllers: subclasses open popups by name onto a given stack, report
 * whether one exists and unload them. The close hooks default to null and false.
 */
using System.Collections.Generic;
using UnityEngine;

public abstract class BasePopUpController : BaseBehaviour
{
	public abstract GameObject OpenPopUp(string name, List<GameObject> popUpStack, params object[] args);
	public abstract bool IsPopUpExistByName(string name);
	public abstract void UnloadPopUps(); 

	public virtual string CheckClosePopUp(string name){return null;}
	public virtual bool ClosePopUp(string name){return false;}
}
