/*
 * A component whose Start and Update bodies are empty, so it does nothing.
 */
using UnityEngine;

public class UITabPanel : MonoBehaviour 
{
	void Start () 
    {
	
	}
	
	void Update () 
    {
	
	}
}
