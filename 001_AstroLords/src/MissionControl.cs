using UnityEngine;

public class MissionControl : MonoBehaviour {
    public enum MissionType {explore, myAttack, incomingAttack, espionage, pirateRaid, allies}
    public bool in_progress;
    public bool saved;
    public MissionType mission_type;

    private bool visible=true;
    // Use this for initialization
    void Start () {
        
    }
	
	// Update is called once per frame
	void Update () {

	}


}
