/*
 * Exception whose Message always returns the localized value of the "ERROR" key, while ToString
 * returns the localized text for the key passed to the constructor.
 */
using System;
using UnityEngine;

namespace AstroLords.UI {
    public class LocalizedException : Exception {
        private readonly string _message;

        public LocalizedException(string message) {
            _message = message;
        }

        public override string Message {
            get { return AstroLordsLocalization.getValue("ERROR"); }
        }

        public override string ToString() {
            return AstroLordsLocalization.getValue(_message);
        }
    }
}
