/*
 * Adds time limits to a card, tracked in two states. While in use, the card keeps a fixed end
 * time, and its remaining time shrinks as AppGlobalVariables.ServerTick advances. While not in
 * use, it keeps a frozen remaining duration, and its end time is projected from the current tick.
 * SetInUse and SetNotInUse convert between the two, and Prolong extends both values.
 */
using Assets.Scripts.AstroLords.Config;
using AstroLords.Moduls.Hangar.Artifacts;
using AstroLords.Shop;
using Astrolords.Datatypes;
using System;

namespace AstroLords.Cards
{
    [Serializable]
    public abstract class DurableCardModel : CardModel
    {
        protected long _endTime { get; private set;}
        protected long _duration { get; private set; }

        /// <summary>
        /// Keeps only id, name and buffs from the source; end time and duration stay 0, and the
        /// card is not in use.
        /// </summary>
        public DurableCardModel(CardModel enhancement) : base(enhancement) { }

        public DurableCardModel(int id, string name, long endTime, long duration, bool isInUse)
            : base(id, name)
        {
            this._duration = duration;
            this._endTime = endTime;
            IsInUse = isInUse;
        }

        public DurableCardModel(CommandData data, bool inUse)
            : base(data)
        {
            // Without "startTime" the start is 0, so the end time equals the duration. The
            // duration comes from "delay", then "duration", then the shop's nominal duration for
            // this type and name.
            long startTime = data.ContainsKey("startTime") ? data.GetLong("startTime") : 0;

            if (data.ContainsKey("delay"))
                _duration = data.GetLong("delay");
            else if (data.ContainsKey("duration"))
                _duration = data.GetLong("duration");
            else
                _duration = ShopCardLot.GetNominalDuration(EnhancementCardType, name);
            IsInUse = inUse;

            _endTime = startTime + _duration;
        }

        protected void Prolong(long duration)
        {
            _endTime += duration;
            _duration += duration;
        }

        public long EndTime
        {
            get { return IsInUse ? _endTime : AppGlobalVariables.ServerTick + _duration; }
        }
        public override long Duration { get { return IsInUse ? _endTime - AppGlobalVariables.ServerTick : _duration; } }

        public bool IsInUse { get; private set; }
        /// <summary>
        /// Example: with duration 3600, SetInUse at tick 1000 sets end time 4600; at tick 2000
        /// Duration reads 2600, and SetNotInUse then stores 2600 as the duration.
        /// </summary>
        public void SetInUse(long serverTick) { IsInUse = true; _endTime = serverTick + _duration; }
        public void SetNotInUse(long serverTick) { IsInUse = false; _duration = _endTime - serverTick; }

        public string GetFormatedDelayTime
        {
            get {
                // Always equals Duration, since EndTime minus the current tick is the remaining
                // time when in use and the stored duration when not.
                long duration = (EndTime - AppGlobalVariables.ServerTick);
                return duration.ToDayHourMinutesSecondsString();
            }
        }
        /// <summary>
        /// This base version throws, so each concrete subclass must override it; the data
        /// constructor reads it when no duration key is given.
        /// </summary>
        public override EntityType EnhancementCardType { get { throw new NotImplementedException("Override Card Type for " + GetType()); } }

        public override string ToString()
        {
            return string.Format("[{0}, _endTime={1}, _duration={2}, inuse={3}]", base.ToString(), _endTime, _duration, IsInUse);
        }

        public virtual bool IsOfficer { get { return false; } }
        
        public override bool CanBeEquipped
        {
            get { return true; }
        }

        public override bool Equals(object obj)
        {
            var card = obj as DurableCardModel;
            // For in-use cards Duration depends on the current tick, so two such cards compare
            // equal only when their end times match.
            return card != null && card.id == id && name == card.name && card.Duration == Duration;
        }
    }
}
