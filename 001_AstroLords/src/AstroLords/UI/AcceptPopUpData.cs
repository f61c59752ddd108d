/*
 * Pairs a message string with a receiver GameObject, both set once in the constructor, and exposes
 * the receiver read-only through the receiver property.
 */
namespace AstroLords.UI {
    using UnityEngine;

    public class AcceptPopUpData : ISendMessageReceiver {
        private readonly GameObject _receiver;
        public readonly string message;

        public AcceptPopUpData(string message, GameObject receiver) {
            _receiver = receiver;
            this.message = message;
        }

        public GameObject receiver {
            get { return _receiver; }
        }
    }
}
