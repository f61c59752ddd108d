/*
 * While enabled with UseDarker set, keeps one clone of the Darker prefab parented under this
 * object's hierarchy root. The clone is placed at this object's position and pushed 0.1 along its
 * own z axis. OnEnable creates the clone and OnDisable destroys it, so each enable cycle owns one
 * clone.
 */
using UnityEngine;
using Assets.Scripts.Extensions;

public class collider_disable : MonoBehaviour {
    public GameObject Darker;

    private GameObject _darkerClone;
    private GameObject _currentCamera;
    public bool UseDarker = true;

	void Start () {
        FindAndCheckCamera();

        if (Darker == null) {
            Debug.LogError("Darker prefab is empty.");
        } 
	}

    void OnEnable() {
        if (UseDarker) {
            FindAndCheckCamera();

            if (Darker == null) {
                Debug.LogError("Darker prefab is empty.");
            } 

            // The clone takes this object's rotation, so the later Translate moves it along that
            // rotated z axis.
            _darkerClone = ClassUtils.Instantiate(Darker, gameObject.transform.position, gameObject.transform.rotation, false) as GameObject ;
            _darkerClone.SetParent(_currentCamera);
            _darkerClone.SetActive(true);
            // World position is assigned again after SetParent, so the clone lands on this object
            // whatever the parenting did to its transform.
            _darkerClone.transform.position = gameObject.transform.position;
            _darkerClone.transform.Translate(new Vector3(0, 0, 0.1f));
        }
    }

    private void FindAndCheckCamera() {
        if (_currentCamera == null) {
            // The cached reference is this object's top-level root, found once and reused on later
            // enables.
            _currentCamera = transform.root.gameObject;
        }

        if (_currentCamera == null) {
            Debug.LogError("_currentCamera == null. \"GUI Camera\"");
        }
    }
	
	void OnDisable() {
        if (UseDarker) {
            // Destroy takes effect at the end of the frame, not immediately.
            Destroy(_darkerClone);
        }
	}
}
