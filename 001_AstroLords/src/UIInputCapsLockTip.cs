/*
 * Holds a serialized reference to a caps-lock tip object.
 */
using UnityEngine;

public class UIInputCapsLockTip : MonoBehaviour
{
    [SerializeField]
    private GameObject _capslockTip;
}
