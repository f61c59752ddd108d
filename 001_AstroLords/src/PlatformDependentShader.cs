/*
 * Reuses PlatformDependent2's decision but swaps the renderer's shader instead of toggling an
 * object.
 */
using UnityEngine;

public class PlatformDependentShader : PlatformDependent2
{
    [SerializeField]
    private Shader _shaderTrue;
    [SerializeField]
    private Shader _shaderFalse;
    [SerializeField]
    private Renderer _renderer;

    protected override void SetSetting(bool enabled)
    {
        // Because sharedMaterial is changed, every renderer using that material sees the new
        // shader.
        _renderer.sharedMaterial.shader = enabled ? _shaderTrue : _shaderFalse;
    }
}
