/*
 * Holds a message and the science it refers to. Both fields are readonly and set once in the
 * constructor.
 */
using UnityEngine;
using AstroLords.Domain;

namespace AstroLords.UI.Science {
    public class ScienceConfirmAcceleratePopUpData
    {
        public readonly ScienceInfo science; 
        public readonly string message;

        public ScienceConfirmAcceleratePopUpData(string message, ScienceInfo science)
        {
            this.message = message;
            this.science = science;
        }
    }
}
