/*
 * Component whose Start and Update are empty; it holds no state.
 */
using UnityEngine;
using AstroLords.Observers;

public class GeneralItemView : MonoBehaviour
{
	
	void Start ()
	{
	}
	
	void Update ()
	{
	}
}
