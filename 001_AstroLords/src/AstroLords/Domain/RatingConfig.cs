/*
 * Wraps rating command data by passing it unchanged to the base config class.
 */
using Astrolords.Datatypes;

namespace AstroLords.Domain
{
    public class RatingConfig : BaseDataConfigInfo
    {
        private RatingConfig() { }

        public RatingConfig(CommandData data) : base(data)
        {
        }
    }
}
