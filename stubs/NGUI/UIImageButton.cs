// Stands in for the UI kit's image button (a button that swaps its sprite as it is hovered and
// pressed): a plain stand-in; nothing is drawn and no caller sets its sprites, so it holds nothing.
using UnityEngine;

public class UIImageButton : MonoBehaviour
{
}
