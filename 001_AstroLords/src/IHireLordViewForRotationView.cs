/*
 * A lord rotation view that turns left or right, with one event for each direction, and lists the
 * EntityType at each position.
 */
using System;
using System.Collections.Generic;

public interface IHireLordViewForRotationView
{
	event Action OnRotatedLeft;

	event Action OnRotatedRight;

	List<EntityType> GetLordsOnPositions();

	void RotateRight();

	void RotateLeft();
}
