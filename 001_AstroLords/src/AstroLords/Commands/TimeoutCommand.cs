/*
 * An abstract Command base. Its numbered constructor passes the id along with false to the base
 * constructor.
 */
using Astrolords.Datatypes;
using Assets.Scripts.AstroLords.Net;
using Assets.Scripts.AstroLords.UI;
using UnityEngine;

namespace AstroLords.Commands
{
    public abstract class TimeoutCommand : Command
    {
        public TimeoutCommand(int commandId) : base(commandId, false)
        {
        }

        public TimeoutCommand()
        {
        }
    }
}
