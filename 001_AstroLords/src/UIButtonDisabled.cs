using UnityEngine;

public class UIButtonDisabled : BaseBehaviour {
    [SerializeField]
    private bool _isDisabled = true;

    public override void Init()
    {
        // The button's enabled state is set to the inverse of _isDisabled, and the collider is
        // always turned off.
        GetComponent<UIButton>().isEnabled = !_isDisabled;
        GetComponent<Collider>().enabled = false;
        base.Init();
    }
}
