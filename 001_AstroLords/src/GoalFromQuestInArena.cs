/*
 * Activates its object and writes the given goal text into the serialized label.
 */
using UnityEngine;

public class GoalFromQuestInArena : MonoBehaviour {

    [SerializeField]
    private UILabel _goalInfo;

    public void SetGoal(string goalInfo){
        
        gameObject.SetActive(true);
        _goalInfo.text = goalInfo;

    }
}
