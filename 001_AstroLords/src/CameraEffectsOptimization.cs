/*
 * At quality level 0 only, switches off any attached image effects of six known types and stops
 * this camera from generating a depth texture. At any other quality level, Awake returns and
 * leaves everything as configured.
 */
using UnityEngine;
using Assets.Scripts.Utilities;

public class CameraEffectsOptimization : MonoBehaviour
{
    // Use this for initialization
    void Awake()
    {
        if (QualitySettings.GetQualityLevel() != 0)
        {
            return;
        }

        // Each lookup is held as a MonoBehaviour only so that enabled can be set, and a missing
        // component is simply skipped.
        MonoBehaviour effectBML = gameObject.GetComponent<BloomAndLensFlares>();
        if (effectBML != null)
        {
            effectBML.enabled = false;
        }

        MonoBehaviour effectSunShaft = gameObject.GetComponent<SunShafts>();
        if (effectSunShaft != null)
        {
            effectSunShaft.enabled = false;
        }

        MonoBehaviour effectCE =  gameObject.GetComponent<ContrastEnhance>();
        if (effectCE != null)
        {
            effectCE.enabled = false;
        }

        MonoBehaviour effectMB = gameObject.GetComponent<MotionBlur>();
        if (effectMB != null)
        {
            effectMB.enabled = false;
        }

        MonoBehaviour effectDOF = gameObject.GetComponent<DepthOfField34>();
        if (effectDOF != null)
        {
            effectDOF.enabled = false;
        }

        MonoBehaviour effectGLOW = gameObject.GetComponent<GlowEffect>();
        if (effectGLOW != null)
        {
            effectGLOW.enabled = false;
        }

        // This uses the camera shortcut property, so this GameObject must carry a Camera.
        camera.depthTextureMode = DepthTextureMode.None;
    }
}
