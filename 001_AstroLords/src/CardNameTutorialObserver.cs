/*
 * On each data change, copies the data's string form into the Name of a TutorialButtonControl on
 * the same object, if there is one.
 */
using UnityEngine;
using AstroLords.Tutorial;

public class CardNameTutorialObserver : BaseRecursiveDataTypeObserverBehaviour<object>
{
    protected override void DataHasChanged(string key, object data)
    {
        TutorialButtonControl control = GetComponent<TutorialButtonControl>();

        if (control != null)
        {
            control.Name = data.ToString();
        }
    }
}
