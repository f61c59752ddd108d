/*
 * Models a contract card, which cannot be equipped and whose length comes from ConfigContracts by
 * name rather than from stored fields.
 */
using System;
using Astrolords.Datatypes;

namespace AstroLords.Cards
{
    public class ContractModel : CardModel
    {

        /// <summary>
        /// The delay argument is not stored; Duration is always read from ConfigContracts by name.
        /// </summary>
        public ContractModel(int id, long delay, string name)
            : base(id, name)
        {

        }

        public ContractModel(CommandData data)
            : base(data)
        {

        }

        [Obsolete]
        public long delay { get { return this.Duration; } }

        public override long Duration
        {
            get { return ConfigContracts.GetContractDurationByName(name); }
        }

        public string getFormatedDelayTime
        {
            get
            {
                // Treats delay as milliseconds and drops seconds: 90,061,000 ms gives "1d 1h 1m".
                TimeSpan ts = TimeSpan.FromMilliseconds(delay);
                return string.Format("{0}d {1}h {2}m",ts.Days, ts.Hours, ts.Minutes);

            }
        }

        public override EntityType EnhancementCardType
        {
            get
            {
                return EntityType.Contract;
            }
        }

        public override CardModel Clone()
        {
            return new ContractModel(id, delay, name);
        }

        public override bool Equals(object obj)
        {
            var contract = obj as ContractModel;
            // Compares id and configured Duration, not name.
            return contract != null && contract.id == id && contract.Duration == Duration;
        }

        public override bool CanBeEquipped
        {
            get { return false; }
        }
    }
}
