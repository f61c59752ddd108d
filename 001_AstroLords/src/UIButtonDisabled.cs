using UnityEngine;

public class UIButtonDisabled : BaseBehaviour {
    [SerializeField]
    private bool _isDisabled = true;

    public override void Init()
    {
        // The button's enabled state is set to _isDisabled as it stands, and the collider is
        // always turned off.
        GetComponent<UIButton>().isEnabled = _isDisabled;
        GetComponent<Collider>().enabled = false;
        base.Init();
    }
}
