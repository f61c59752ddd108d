/*
 * Each time the component is enabled, loads the skybox material from Resources using the path at
 * the current quality level's index.
 */
using System.Collections.Generic;
using UnityEngine;

public class QualityLevelDependantSkybox : MonoBehaviour
{

    [SerializeField]
    private List<string> _materailPath;

    [SerializeField]
    private Skybox _skybox;

    void OnEnable()
    {

        var SkyboxMaterial = Resources.Load(_materailPath[QualitySettings.GetQualityLevel()]) as Material;

        _skybox.material = SkyboxMaterial;
    }
}
