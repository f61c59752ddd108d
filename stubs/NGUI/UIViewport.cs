// Stands in for the UI kit's viewport: a plain stand-in that keeps the camera whose picture it shows.
// Nothing is drawn.
using UnityEngine;

public class UIViewport : MonoBehaviour
{
	public Camera sourceCamera;
}
