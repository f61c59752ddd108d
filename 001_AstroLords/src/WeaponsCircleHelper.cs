/*
 * Edit-mode tool: ticking the reposition flag spaces twelve slots evenly on a circle of radius r,
 * turns them to face outward, renames them, then clears the flag.
 */
using System.Collections.Generic;
using UnityEngine;

[ExecuteInEditMode]
public class WeaponsCircleHelper : MonoBehaviour
{
    [SerializeField]
    private List<GameObject> _slots;
    [SerializeField]
    private bool _slotsReposition;
    [SerializeField]
    private float r = 220;
    private void Update()
    {
        if (_slotsReposition)
        {
            // Exactly twelve slots are used, so _slots needs at least twelve entries.
            for (int i = 0; i < 12; i++)
            {
                _slots[i].transform.localPosition =
                    GetSlotPositionPosition(i);
                // Keeps each slot's forward axis and turns its up axis to point away from the
                // helper's centre.
                _slots[i].transform.rotation = Quaternion.LookRotation(_slots[i].transform.forward, _slots[i].transform.position - transform.position);
                _slots[i].name = "Slot" + (i + 1);
            }
            _slotsReposition = false;
        }
    }
    /// <summary>
    /// The step is 30° and the offset is half a step (15°), measured from +y. Sine for x and cosine
    /// for y make higher indices run clockwise. For example, index 0 with r = 220 lands at about
    /// (56.9, 212.5).
    /// </summary>
    public Vector3 GetSlotPositionPosition(int index)
    {
        float angleStep = (2f * Mathf.PI) / 12f;
        float angleOffset = (Mathf.PI * 2f) / 24f;
        return new Vector3(r * Mathf.Sin(angleStep * index + angleOffset), r * Mathf.Cos(angleStep * index + angleOffset), 0);
    }
}
