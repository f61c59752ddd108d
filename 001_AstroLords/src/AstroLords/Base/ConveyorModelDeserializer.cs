/*
 * Builds ConveyorModel instances from server CommandData, reading optional fields with defaults.
 * Factory conveyors come from a "constructionLine" array: either every entry, or the first entry
 * of a requested type. A building's own conveyor is found by building id in the main building's
 * line and queue. Create picks the constructor by process type, and for production buildings takes
 * the building id from the caller instead of the data.
 */
using System.Collections;
using System.Collections.Generic;
using Astrolords.Datatypes;
using BaseLogic;
using Assets.Scripts.Datatypes;

namespace AstroLords.Base
{
	internal static class ConveyorModelDeserializer
	{
		/// <summary>
		/// Missing fields default as follows: buildingId to -1, processType to NORMAL, count to 1,
		/// times and points to 0, flags to false; "branchType" takes precedence over "type".
		/// </summary>
		private static ConveyorModel Create(CommandData data, long baseId, int baseInd, long playerId, EntityType parentBuildingType, int parentBuildingLevel, long parentFactoryId, bool isInQueue)
		{
			long id = data.GetLong("id");
			long buildingId = (!data.ContainsKey("buildingId")) ? (-1L) : data.GetLong("buildingId");
			// For production buildings the caller's parentFactoryId replaces any buildingId in the
			// data.
			if (BuildingConfig.GetBuildingConfig(parentBuildingType).IsProductionBuilding)
			{
				buildingId = parentFactoryId;
			}
			EntityType branchType;
			if (data.ContainsKey("branchType"))
			{
				branchType = (EntityType)data.GetInt("branchType");
			}
			else
			{
				branchType = (EntityType)data.GetInt("type");
			}
			ProcessType processType = (!data.ContainsKey("processType")) ? ProcessType.NORMAL : (ProcessType)data.GetInt("processType");
			int orderedCount = (!data.ContainsKey("count")) ? 1 : data.GetInt("count");
			long lastUpdateTime;
			if (data.ContainsKey("lastUpdateTime"))
			{
				lastUpdateTime = data.GetLong("lastUpdateTime");
			}
			else
			{
				lastUpdateTime = 0L;
			}
			bool paused;
			if (data.ContainsKey("paused"))
			{
				paused = data.GetBool("paused");
			}
			else
			{
				paused = false;
			}
			bool autoPaused;
			if (data.ContainsKey("autoPaused"))
			{
				autoPaused = data.GetBool("autoPaused");
			}
			else
			{
				autoPaused = false;
			}
			long completedPoints;
			if (data.ContainsKey("completedPoints"))
			{
				completedPoints = data.GetLong("completedPoints");
			}
			else
			{
				completedPoints = 0L;
			}
			// NORMAL entries use the ordered-count constructor; other process types use the
			// single-product constructor, so their count is not used.
			if (processType == ProcessType.NORMAL)
			{
				return new ConveyorModel(id, baseId, playerId, buildingId, branchType, orderedCount, lastUpdateTime, paused, autoPaused, completedPoints, parentBuildingType, parentBuildingLevel, isInQueue);
			}
			return new ConveyorModel(id, baseId, playerId, buildingId, branchType, processType, lastUpdateTime, paused, autoPaused, completedPoints, parentBuildingType, parentBuildingLevel, isInQueue);
		}

		public static ConveyorModel GetBuildingConveyorFromMainBuildingConveyors(CommandData mainBuildingConveyorsData, long buildingId, long baseId, int baseInd, long playerId, EntityType parentBuildingType, int parentBuildingLevel)
		{
			bool inQueue;
			int ind;
			return GetBuildingConveyorFromMainBuildingConveyors(mainBuildingConveyorsData, buildingId, baseId, baseInd, playerId, parentBuildingType, parentBuildingLevel, out inQueue, out ind);
		}

		/// <summary>
		/// Scans the line, then the queue; because the queue is scanned second, a match there
		/// replaces a line match and sets inQueue to true. Returns null when neither array holds an
		/// entry with this building id.
		/// </summary>
		public static ConveyorModel GetBuildingConveyorFromMainBuildingConveyors(CommandData mainBuildingConveyorsData, long buildingId, long baseId, int baseInd, long playerId, EntityType parentBuildingType, int parentBuildingLevel, out bool inQueue, out int ind)
		{
			ArrayList entries = null;
			CommandData commandData = null;
			inQueue = false;
			ind = -1;
			if (mainBuildingConveyorsData.ContainsKey("constructionLine"))
			{
				entries = mainBuildingConveyorsData.GetArray("constructionLine");
				int lineIndex = -1;
				foreach (CommandData lineData in entries)
				{
					if (lineData.ContainsKey("buildingId") && lineData.GetLong("buildingId") == buildingId)
					{
						commandData = lineData;
						inQueue = false;
						ind = lineIndex;
						break;
					}
					lineIndex++;
				}
			}
			if (mainBuildingConveyorsData.ContainsKey("constructionQueue"))
			{
				entries = mainBuildingConveyorsData.GetArray("constructionQueue");
				int queueIndex = 0;
				foreach (CommandData queueData in entries)
				{
					if (queueData.ContainsKey("buildingId") && queueData.GetLong("buildingId") == buildingId)
					{
						commandData = queueData;
						inQueue = true;
						ind = queueIndex;
						break;
					}
					queueIndex++;
				}
			}
			if (commandData == null)
			{
				return null;
			}
			return Create(commandData, baseId, baseInd, playerId, parentBuildingType, parentBuildingLevel, -1L, inQueue);
		}

		/// <summary>
		/// Every line entry becomes a conveyor that is not queued and carries the factory's id;
		/// null data or a missing line gives an empty list.
		/// </summary>
		public static List<ConveyorModel> GetFactoryConveyors(CommandData conveyorsData, long buildingId, long baseId, int baseInd, long playerId, EntityType parentBuildingType, int parentBuildingLevel)
		{
			ArrayList entries = null;
			List<ConveyorModel> conveyors = new List<ConveyorModel>();
			if (conveyorsData != null && conveyorsData.ContainsKey("constructionLine"))
			{
				entries = conveyorsData.GetArray("constructionLine");
				foreach (object item in entries)
				{
					CommandData data = (CommandData)item;
					ConveyorModel conveyor = Create(data, baseId, baseInd, playerId, parentBuildingType, parentBuildingLevel, buildingId, false);
					conveyors.Add(conveyor);
				}
			}
			return conveyors;
		}

		/// <summary>
		/// Returns the first entry whose "type" equals the requested type, or null. Entries without
		/// "type" are skipped, although Create prefers "branchType" for the result type.
		/// </summary>
		public static ConveyorModel GetFactoryConveyorOfType(EntityType type, CommandData conveyorsData, long buildingId, long baseId, int baseInd, long playerId, EntityType buildingType, int buildingLevel)
		{
			ArrayList entries = null;
			List<ConveyorModel> list = new List<ConveyorModel>();
			if (conveyorsData != null && conveyorsData.ContainsKey("constructionLine"))
			{
				entries = conveyorsData.GetArray("constructionLine");
				foreach (object item in entries)
				{
					CommandData commandData = (CommandData)item;
					if (commandData.ContainsKey("type"))
					{
						if (commandData.GetInt("type") == (int)type)
						{
							return Create(commandData, baseId, baseInd, playerId, buildingType, buildingLevel, buildingId, false);
						}
					}
				}
			}
			return null;
		}
	}
}
