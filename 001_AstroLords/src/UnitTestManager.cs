/*
 * Unity component whose OnStartTestPressed plays back the serialized test in the assigned text
 * asset.
 */
using AstroLords.Beans;
using Assets.Scripts.AstroLords.Client;
using UnityEngine;

public class UnitTestManager : MonoBehaviour {

    [SerializeField]
    private TextAsset _unitTestToRun;

    public void OnStartTestPressed()
    {
        UnitTest.UnitTestDebugPanel.StartPlaying(_unitTestToRun.text);
    }
}
