/*
 * Requests a transfer of resources between two bases, with an "improved" option. The reply is
 * stored as raw data on the command so callers can read fields that the generic Response does not
 * parse.
 */
using Astrolords.Datatypes;
using System.Collections;
using System.Collections.Generic;
using AstroLords.Domain;
using AstroLords.Services;
using Assets.Scripts.AstroLords.Net;

namespace AstroLords.Commands{
	public sealed class BaseTransportResourcesCommand : TimeoutCommand {
		public readonly long sourceBaseId;
		public readonly long destinationBaseId;
		public readonly List<ResourceInfo> resources;
		public readonly bool improved;
		public readonly float tax;

		// Set when the response is processed.
		public CommandData commandData;

		public BaseTransportResourcesCommand(long sourceBaseId, long destinationBaseId, List<ResourceInfo> resources, bool improved, float tax)
			: base(910) {
			this.sourceBaseId = sourceBaseId;
			this.destinationBaseId = destinationBaseId;
			this.resources = resources;
			this.improved = improved;
			this.tax = tax;
		}

		protected override void DoPrepareRequest(CommandData data) {
			data.SetLong("sourceBaseId", sourceBaseId);
			data.SetLong("destinationBaseId", destinationBaseId);
			data.SetBool("improved", improved);

			// Each resource becomes its own CommandData with the enum type sent as an int. For
			// example, the pair (type 2, quantity 500) is sent as {type: 2, quantity: 500}.
			var resourcesArray = new ArrayList();
			foreach (var resource in resources) {
				var resourceData = new CommandData();
				resourceData.SetInt("type", (int)resource.type);
				resourceData.SetInt("quantity", resource.quantity);
				resourcesArray.Add(resourceData);
			}
			// The list order is kept in the array that is sent.
			data.SetArray("resources", resourcesArray);
		}

		protected override Response DoProcessResponse(CommandData data) {
			// The raw reply is kept before it is wrapped in a plain Response.
			this.commandData = data;
			return new Response(this, data);
		}
	}
}
