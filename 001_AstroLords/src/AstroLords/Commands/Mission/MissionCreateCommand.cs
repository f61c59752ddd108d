/*
 * Base for the mission-creation requests. It sends the origin base id and an acceleration flag,
 * reads the new mission's id and next update date from the reply, and reports which resources the
 * mission spends. Subclasses write their own fields in DoPrepareRequest and then call down to this
 * one. They override missionType, which also keys the acceleration price lookup.
 * MissionCreateResponse gives typed access back to the command that produced it.
 */
using System;
using System.Collections.Generic;
using Astrolords.Datatypes;
using AstroLords.Configs;
using AstroLords.Domain;
using AstroLords.Domain.Armada;
using AstroLords.Domain.Inventory;
using AstroLords.Domain.Missions;
using AstroLords.Domain.Stellar;
using AstroLords.Services;
using Payments.Exceptions;
using UnityEngine;

namespace AstroLords.Commands.Mission
{
    public class MissionCreateResponse : Services.Response
    {
        public MissionCreateResponse(Commands.Command command, CommandData data)
            : base(command, data)
        {
        }

        /// <summary>
        /// Null when the response came from a command that is not a MissionCreateCommand.
        /// </summary>
        public MissionCreateCommand responseCommand
        {
            get { return command as MissionCreateCommand; }
        }
    }

    public class MissionCreateCommand : TimeoutCommand
    {
        public string missionId;
        public long nextUpdateData;

        public readonly long baseId;
        public readonly bool accelerated;

        public MissionCreateCommand(long baseId, bool accelerated, ServerCommand command)
            : base((int)command)
        {
            this.baseId = baseId;
            this.accelerated = accelerated;
        }

        /// <summary>
        /// Leaves baseId at 0 and accelerated at false, for commands that send their own base
        /// fields.
        /// </summary>
        public MissionCreateCommand(ServerCommand command)
		: base((int)command)
        {
        }

        /// <summary>
        /// Subclasses need to override this before sending an accelerated request, because
        /// getChangedResources reads it only when accelerated is true.
        /// </summary>
        public virtual MissionType missionType
        {
            get
            {
                throw new NotImplementedException("Need set missionType");
            }
        }

        protected override void DoPrepareRequest(CommandData data)
        {
            data.SetLong("baseId", baseId);
            data.SetBool("accelerated", accelerated);

            base.DoPrepareRequest(data);
        }

        /// <summary>
        /// Plays the creation sound, then narrows to the inner "data" block. missionId,
        /// nextUpdateData and the returned response all come from that inner block.
        /// </summary>
        protected override Services.Response DoProcessResponse(CommandData data)
        {
            SoundController.Instance.CreateMissionSound();

            data = data.GetCommandData("data");

            missionId = data.GetString("id");
            nextUpdateData = data.GetLong("nextUpdateDate");

            return new MissionCreateResponse(this, data);
        }

        public virtual long getBaseId
        {
            get { return baseId; }
        }

        public virtual List<ResourceInfo> getChangedResources
        {
            get
            {
                // The configured Deuterium price for this mission type is charged only when
                // accelerated. Otherwise the entry is 0 and missionType is never read.
                int aсceleratePrice = accelerated ? ConfigController.Instance.getConfig<MissionConfig>().missionTypeToAccelerationPriceInDeuterium[missionType] : 0;
                // A new list is built on every call, so subclass overrides can append their own
                // costs without affecting other commands.
                return new List<ResourceInfo>
                        {
                            new ResourceInfo(EntityType.Deuterium, aсceleratePrice)
                        };
            }
        }
    }
}
