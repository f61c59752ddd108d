using AstroLords.Domain.OortCloud;
using UnityEngine;

namespace AstroLords.UI.Oort
{
    /// <summary>
    /// Added to a nebula's star map object; it keeps the nebula that the object shows.
    /// </summary>
    public class NebulaBehaviour : MonoBehaviour
    {
        public NebulaInfo NebulaInfo { get; set; }
    }
}
