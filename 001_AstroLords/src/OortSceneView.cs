/*
 * Publishes the last-awakened instance statically, exposing its grid object.
 */
using UnityEngine;

public class OortSceneView : MonoBehaviour
{
    public GameObject Grid;

    public static OortSceneView Instance { get; private set; }
    
    private void Awake()
    {
        Instance = this;
    }
}
