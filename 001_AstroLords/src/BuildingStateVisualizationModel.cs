/*
 * Immutable snapshot of what one building shows: a state type, ids, footprint, time window and
 * worker count, compared by value so a refresh can skip unchanged entries.
 */
using UnityEngine;
using System;

public class BuildingStateVisualizationModel {
	public enum StateVisualization {
		WorkersIdle,
		WorkersWorking,
		Construction,
		ConstructionPaused
	}

	public readonly StateVisualization Type;
	public readonly long BuildingId;
	public readonly long BaseId;
	/// <summary>
	/// Holds the building's footprint type; WorkersBunchView picks its clip set by it.
	/// </summary>
	public readonly BaseLogic.BuildingPositionType HexCount;
	public readonly long StateVisualizationEndTime;
	/// <summary>
	/// Not compared by Equals, so two entries differing only in start time are equal.
	/// </summary>
	public readonly long StateVisualizationStartTime;
	public readonly int RealWorkersCount;

	public BuildingStateVisualizationModel (StateVisualization Type, 
	                                        long BuildingId, 
	                                        long BaseId, 
	                                        BaseLogic.BuildingPositionType HexCount, 
	                                        long StateVisualizationEndTime,
	                                        long StateVisualizationStartTime,
	                                        int RealWorkersCount) {
		this.Type = Type;
		this.BuildingId = BuildingId;
		this.BaseId = BaseId;
		this.HexCount = HexCount;
		this.StateVisualizationEndTime = StateVisualizationEndTime;
		this.StateVisualizationStartTime = StateVisualizationStartTime;
		this.RealWorkersCount = RealWorkersCount;
	}

	/// <summary>
	/// Compares every field except the start time; Paused follows from Type, so it adds nothing
	/// beyond the Type check.
	/// </summary>
	public override bool Equals (object obj) {
		var other = obj as BuildingStateVisualizationModel;
		if (other == null) {
			return false;
		}
		return this.Type == other.Type &&
			this.BuildingId == other.BuildingId &&
			this.BaseId == other.BaseId &&
			this.HexCount == other.HexCount &&
			this.StateVisualizationEndTime == other.StateVisualizationEndTime &&
			this.RealWorkersCount == other.RealWorkersCount &&
			this.Paused == other.Paused;
	}
	
	public bool Paused {
		get {
			return Type == StateVisualization.ConstructionPaused;
		}
	}
}
