/*
 * Forwards clicks on the create button to the onButtonCreate event, but only subscribes when the
 * network client was connected at Start.
 */
using System;
using UnityEngine;

public class UITabPanelCreateBattle : MonoBehaviour
{
    [SerializeField]
    private UIEventListener _buttonCreate;

    public event Action onButtonCreate;

    private void Start () 
    {
		if (!Assets.Scripts.Client.NetworkClient.Instance.IsConnected) return;

        _buttonCreate.onClick += OnButtonCreate;
	}

    private void OnButtonCreate(GameObject go)
    {
        onButtonCreate.Invoke();
    }
}
