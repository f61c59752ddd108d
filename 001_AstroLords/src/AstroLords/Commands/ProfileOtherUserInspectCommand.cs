/*
 * Inspects another player's profile by name. When the reply arrives, bases from its nested data
 * object are filtered into unionBases, and the response wraps that nested object rather than the
 * whole reply.
 */
using Astrolords.Datatypes;
using System.Collections.Generic;
using AstroLords.Domain.Profile;
using AstroLords.Services;

namespace AstroLords.Commands
{
	public sealed class ProfileOtherUserInspectResponse : Response
	{
		public ProfileOtherUserInspectResponse(Command command, CommandData data) : base(command, data)
		{
		}

		public ProfileOtherUserInspectCommand getCommand
		{
			get { return command as ProfileOtherUserInspectCommand; }
		}
	}
	public class ProfileOtherUserInspectCommand : TimeoutCommand
	{
		public readonly string interactingUserName;

		public List<ProfileUnionBaseInfo> unionBases;

		public ProfileOtherUserInspectCommand(string interactingUserName) : base(1611)
		{
			unionBases = new List<ProfileUnionBaseInfo>();
			this.interactingUserName = interactingUserName;
		}

		protected override void DoPrepareRequest(CommandData data)
		{
			data.SetString("interactingUserName", interactingUserName);
		}

		protected override Response DoProcessResponse(CommandData data)
		{
			// Rebinds data to the inner object, so both the loop and the returned response see
			// only the payload under data.
			data = data.GetCommandData("data");
			var basesData = data.GetArray("bases");
			CommandData currentBaseData;
			for (var i = 0; i < basesData.Count; i++)
			{
				currentBaseData = (CommandData)basesData[i];
				// Keeps only bases without an accessLevelId key: of three bases where one has that
				// key, unionBases gains two.
				if (!currentBaseData.ContainsKey("accessLevelId"))
				{
					unionBases.Add(new ProfileUnionBaseInfo(currentBaseData));
				}
			}
			return new ProfileOtherUserInspectResponse(this, data);
		}
	}
}
