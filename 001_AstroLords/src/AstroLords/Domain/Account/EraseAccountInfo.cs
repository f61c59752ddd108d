/*
 * Command adapter whose constructor and ApplyCommandData do nothing, so applied data is discarded.
 */
using AstroLords.Commands;
using Astrolords.Datatypes;

namespace AstroLords.Domain.Account
{
    public class EraseAccountInfo : ICommandAdapter
    {
        public EraseAccountInfo()
        {
        }

        public void ApplyCommandData(CommandData data)
        {
        }
    }
}
