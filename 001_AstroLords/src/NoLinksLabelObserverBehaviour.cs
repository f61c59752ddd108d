/*
 * Removes mail links before the base label logic cuts the text.
 */
using AstroLords.InternalMail;
using UnityEngine;

public class NoLinksLabelObserverBehaviour : LabelObserverBehaviour
{
    protected override string cutString(string result)
    {
        result = MailLetterView.RemoveLinks(result);

        return base.cutString(result);
    }
}
