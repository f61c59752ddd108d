/*
 * Tracks one entity type in a transfer between two bases: how many units are chosen to send, and
 * what follows from that choice. The chosen amount is the only mutable state besides the public
 * tax rate. Each derived property is recomputed from those two on every read, so changing either
 * one updates the tax, the net amount and both bases' totals at once.
 */
using System;
using AstroLords.Base;
using AstroLords.Player;
using Assets.Scripts.AstroLords.Config;
using UnityEngine;

namespace AstroLords.UI.Base.Domain
{
    public class TransportationData
    {
        public readonly EntityType type;
        private int _quantityToSend;
        public readonly int sourceQuantity;
        public readonly int destinationQuantity;
        public float tax;

        public TransportationData(EntityType type, int sourceQuantity, int destinationQuantity, int currQuantity)
        {
            this.type = type;
            this.sourceQuantity = sourceQuantity;
            this.destinationQuantity = destinationQuantity;
            // The starting choice is capped at the source stock; a carried-over choice of 50 with
            // only 30 on the source starts at 30.
            this._quantityToSend = Mathf.Min(currQuantity, sourceQuantity);
        }

        public int QuantityToReceive
        {
            // Uses the chosen amount after tax: 100 units at tax 0.25 gives 75.
            get { return currentQuantityWithoutTax; }
        }

        public int currentQuantity
        {
            get { return _quantityToSend; }
            set
            {
                // Values below zero or above the source stock are silently ignored, and the
                // previous choice stays.
                if (value >= 0 && value <= sourceQuantity)
                    this._quantityToSend = value;
            }
        }

        public int currentQuantityWithoutTax
        {
            get { return _quantityToSend - currentTax; }
        }

        public int currentTax
        {
            // The tax is rounded up to whole units: 10 units at 0.25 gives 2.5, so the tax is 3
            // and 7 units arrive.
            get { return (int)Math.Ceiling(_quantityToSend*tax); }
        }

        public int currentSourceQuantity
        {
            get { return sourceQuantity - _quantityToSend; }
        }

        public int currentDestinationQuantity
        {
            get { return destinationQuantity + currentQuantityWithoutTax; }
        }
    }
}
