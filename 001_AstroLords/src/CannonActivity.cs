using UnityEngine;

/// <summary>
/// The battle behaviour of a starbase cannon model. Views that only show the model remove this component.
/// </summary>
public class CannonActivity : MonoBehaviour
{
}
