/*
 * Holds avatar choice data and views: AvatarInfo pairs an avatar guid with its texture, and
 * AvatarPage creates one AvatarSlot per item. A slot click travels from the slot to its page and
 * on to AvatarPageBehaviour.ChooseAvatar, which records the selection.
 */
using AstroLords.Configs;
using AstroLords.Player;
using UnityEngine;

public class AvatarInfo{
    public AvatarInfo(string guid, Texture2D texture)
    {
        this.guid = guid;
        this.texture = texture;
    }


    public string guid { get; private set; }
    public Texture2D texture { get; private set; }
}
public class AvatarPage : ProfilePage{
    [SerializeField]
    private AvatarSlot _slotPrefab;

	public override void AddItem(object item){
		AvatarSlot slot = NGUITools.AddChild(gameObject, _slotPrefab.gameObject, false).GetComponent<AvatarSlot>();
		slot.Build((AvatarInfo)item, this);
		// Rooting the checkbox at the page makes the slots on one page a single radio group.
		slot.GetComponent<UICheckbox>().radioButtonRoot = gameObject.transform;
		base.AddItem(item);
	}

	public void ChooseAvatar(AvatarInfo _info){
		// The as cast yields null if the owner is not an AvatarPageBehaviour.
		AvatarPageBehaviour behaviour = _parent as AvatarPageBehaviour;
		behaviour.ChooseAvatar(_info);
	}
}
public class AvatarSlot : MonoBehaviour{
    private AvatarInfo _info;
    private AvatarPage _parent;

    [SerializeField]
	private MeshRenderer _renderer;
    [SerializeField]
    private UICheckbox _checkBox;

    public void Build(AvatarInfo info, AvatarPage parent)
    {
        _info = info;
        _parent = parent;

        // Reading renderer.material gives this renderer its own material instance, so setting the
        // texture does not change other slots that use the prefab's material.
        _renderer.material.mainTexture = _info.texture;
    }

    public void OnSlotClick()
    {
        _parent.ChooseAvatar(_info);
    }
}
