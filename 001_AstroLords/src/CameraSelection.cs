/*
 * Each click flips the active state of both cameras, so if exactly one starts active, the two
 * swap.
 */
using UnityEngine;

public class CameraSelection : MonoBehaviour {

    public GameObject cam1;
    public GameObject cam2;

    void OnClick(){
        cam1.SetActive(!cam1.activeSelf);
        cam2.SetActive(!cam2.activeSelf);
    }
}
