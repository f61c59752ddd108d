/*
 * Holds the title label and the table that buff items are added under.
 */
using UnityEngine;

public class StarBaseStatisticsCategoryItemUI : MonoBehaviour
{
    public UILabel Title;
    public ExtendedUITable Table;
}
