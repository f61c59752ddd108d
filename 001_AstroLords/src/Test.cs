/*
 * On start, shows _prefab through this object's RenderedObjectTexture using the single-prefab
 * path.
 */
using UnityEngine;

public class Test : MonoBehaviour
{
    [SerializeField]
    private GameObject _prefab;

    private void Start()
    {
        var renderedTexture = GetComponent<RenderedObjectTexture>();
        renderedTexture.Show(_prefab.transform);
    }    
}
