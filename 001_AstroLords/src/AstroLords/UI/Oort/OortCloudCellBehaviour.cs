using System.Collections.Generic;
using UnityEngine;

namespace AstroLords.UI.Oort
{
    /// <summary>
    /// Sits on the Oort cloud's grid view and holds where to read the visible base asteroids from,
    /// so the grid can be laid out around them. The sequence is read afresh each time it is walked.
    /// </summary>
    public class OortCloudCellBehaviour : MonoBehaviour
    {
        public IEnumerable<StarMapResource> oortCloudAsteroidsEnumerator { get; set; }
    }
}
