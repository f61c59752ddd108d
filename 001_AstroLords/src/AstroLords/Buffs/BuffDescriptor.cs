/*
 * Descriptors attach display text to a buff. BuffDescriptor defines that text and a client-side
 * generation flag; one subclass returns fixed text for buffs received from the server, another
 * formats card and lord ids for an artifact on a lord. BuffConfigAndDescriptorPair couples a
 * BuffConfig with a BuffableDescriptor so that totals can be summed over pairs.
 */
using AstroLords.Domain;
using AstroLords.Domain.Account;

namespace AstroLords.Buffs
{
    public class BuffConfigAndDescriptorPair
    {
        public BuffConfig Config;
        public BuffableDescriptor Desc;

        public BuffConfigAndDescriptorPair(BuffConfig config, BuffableDescriptor desc)
        {
            this.Config = config;
            this.Desc = desc;
        }
    }
    
    public abstract class BuffDescriptor
    {
        public abstract string LocalizedDisplayValue();
        /// <summary>
        /// Defaults to false; none of the subclasses here override it.
        /// </summary>
        public virtual bool ClientSideGenerationSupported { get { return false; } }
    }

    public class LegacyBuffDescriptor : BuffDescriptor
    {
        public LegacyBuffDescriptor()
        {
           
        }

        public override string LocalizedDisplayValue()
        {
            return "This buff was received from server, so it has no descriptor";
        }
    }

    public abstract class CardOnLordBuffDescriptor : BuffDescriptor
    {
        protected LordInfo _owner;
        protected int _cardId;
        
        public CardOnLordBuffDescriptor(LordInfo owner, int cardId)
        {
            this._owner = owner;
            this._cardId = cardId;
        }

        /// <summary>
        /// Reads the owner's Id on every call.
        /// </summary>
        public long CaptainId { get { return _owner.Id; } }
    }
    
    public class ArtifactOnLordBuffDescriptor : CardOnLordBuffDescriptor
    {
        public ArtifactOnLordBuffDescriptor(LordInfo owner, int cardId)
            :base(owner, cardId)
        {}

        public override string LocalizedDisplayValue()
        {
            return string.Format("buff description card (id={0}) on lord (id={1})", _cardId, _owner.Id);
        }
    }
    
}
