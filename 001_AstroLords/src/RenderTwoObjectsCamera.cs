/*
 * Renders a second prefab next to the first. Init lets the base render the first prefab at scale
 * 1, then places the second under its own pivot on the same layer, which the base culling mask
 * already covers.
 */
using UnityEngine;

public class RenderTwoObjectsCamera : RenderObjectCamera
{
    [SerializeField]
    private Transform _secondObjectPivot;

    private Transform _secondObj;

    public void
        Init(
        Transform objectPrefab,
        Transform secondObjectPrefab, string layerName, RenderTexture texture)
    {
        base.Init(objectPrefab, layerName, texture, 1);

        _secondObj = ClassUtils.Instantiate(secondObjectPrefab) as Transform;
        _secondObj.parent = _secondObjectPivot;
        _secondObj.localPosition = Vector3.zero;
        _secondObj.localScale = Vector3.one;
        _secondObj.localRotation = Quaternion.identity;

        // The second object is moved onto the layer after the base has reactivated the camera.
        RenderObjectCamera.SetLayerRecursively(_secondObj.gameObject, LayerMask.NameToLayer(layerName));
    }
}
