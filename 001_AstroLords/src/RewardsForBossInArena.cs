/*
 * Shows a boss reward as a count label and a sprite, both taken from an entity container's single
 * key. SetReward also activates the object.
 */
using UnityEngine;
using AstroLords.Domain;

public class RewardsForBossInArena : MonoBehaviour
{
	[SerializeField]
    private UILabel _rewardsCount;
	
	[SerializeField]
	private UISprite _bossRewards;
    
    // Use this for initialization
    void Start()
    {

    }
    
    public void SetReward(EntityContainer container)
    {
        gameObject.SetActive(true);
		_rewardsCount.text = container.ReturnQuantityIfOneKey().ToString();

		// The atlas and sprite name come from the same entity type, so they always refer to the
		// same picture.
		_bossRewards.atlas = AtlasManager.GetEntityAtlas(container.ReturnQuantityTypeIfOneKey());
        _bossRewards.spriteName = AtlasManager.GetEntityPicName(container.ReturnQuantityTypeIfOneKey());
    }
	
    // Update is called once per frame
    void Update()
    {
        
    }
}
