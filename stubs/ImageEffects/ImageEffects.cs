// Stand-in for the engine's camera image effects (standard assets, global namespace):
// BloomAndLensFlares, SunShafts, BlurEffect, ContrastEnhance, MotionBlur, DepthOfField34 and
// GlowEffect. EffectsCamera and CameraEffectsOptimization only switch them on and off; with no
// drawing here they are components that hold their enabled state and render nothing.
using UnityEngine;

public class BloomAndLensFlares : MonoBehaviour
{
}

public class SunShafts : MonoBehaviour
{
}

public class BlurEffect : MonoBehaviour
{
}

public class ContrastEnhance : MonoBehaviour
{
}

public class MotionBlur : MonoBehaviour
{
}

public class DepthOfField34 : MonoBehaviour
{
}

public class GlowEffect : MonoBehaviour
{
}
