/*
 * Applies incoming CommandData to whatever model implements it.
 */
using Astrolords.Datatypes;

namespace AstroLords.Commands
{
    public interface ICommandAdapter
    {
        void ApplyCommandData(CommandData data);
    }
}
