/*
 * Arena refresh button with a ten-second cooldown, shown by a block sprite and a shrinking
 * progress fill. Enabling or clicking the button queues a refresh. Update then retries
 * ArenaController.UpdateBattles each frame until it returns true, and restarts the cooldown from
 * zero.
 */
using Arena;
using UnityEngine;

public class RefreshButtonOnArena : MonoBehaviour
{
    [SerializeField]
    private GameObject _blockSprite;

    [SerializeField]
    private UISprite _blockProgress;

    private float timer = 0;
    private UIEventListener _listener;

	bool _shouldRefresh = false; 
	bool canTap = true;

    void Start()
    {
        _listener = UIEventListener.Get(gameObject);
        _listener.onClick += RefreshButtonClick;
    }

    void OnDestroy()
    {
        if (_listener != null)
        {
            _listener.onClick -= RefreshButtonClick;
        }
    }
	
	void OnEnable()
	{
		_shouldRefresh = true;
		timer = 10.0f;
        _blockSprite.SetActive(true);
	}
	
	void OnDisable()
	{
	}
	
	void Update()
	{
		if(!canTap)
		{
			timer += Time.deltaTime;
			
			if(timer > 10.0f)
			{
				canTap = true;
                _blockSprite.SetActive(false);
			}

            if (_blockProgress != null)
            {
                // The fill drains as the timer grows: after 2.5 seconds it is 1 - 0.25 = 0.75, and
                // it reaches 0 at 10 seconds.
                _blockProgress.fillAmount = 1.0f - timer / 10.0f;
            }
		}
		if(_shouldRefresh)
		{
			if (_blockProgress != null)
            {
                _blockProgress.fillAmount = 1.0f;
            }
            if (ArenaController.UpdateBattles())
            {
                _shouldRefresh = false;
                canTap = false;
                _blockSprite.SetActive(true);
                timer = 0;
            }
		}
	}
	
    public void RefreshButtonClick(GameObject go)
    {
        if (!canTap)
        {
            return;
        }

		// Also sets _shouldRefresh, so Update calls UpdateBattles again and resets the timer once
		// a call succeeds.
		ArenaController.UpdateBattles();
		canTap = false;
		_shouldRefresh = true;
        _blockSprite.SetActive(true);
    }
}
