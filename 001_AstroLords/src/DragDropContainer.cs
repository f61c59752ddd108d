/*
 * Marker component: a dropped DragDropItem re-parents onto objects that carry it.
 */
using UnityEngine;

public class DragDropContainer : MonoBehaviour
{
}
