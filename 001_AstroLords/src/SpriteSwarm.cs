/*
 * Moves five sprite transforms along random closed spline loops around this object; the loops are
 * built once in Awake and sampled every frame in Update.
 */
using System.Collections.Generic;
using UnityEngine;
using Random = UnityEngine.Random;


public class SpriteSwarm : MonoBehaviour {
	[SerializeField]
	private Transform[] _sprites;
	private readonly List<Battle.TrajectoryMath.Trajectory> _trajectories = new List<Battle.TrajectoryMath.Trajectory>();

	private const int NSprites = 5;
	private const int Radius = 25;
	private const int TravelDuration = 10000;

	private void Awake() {
		for(int spriteNum = 0; spriteNum < NSprites; ++spriteNum) {
			var randomPoints = new List<Vector2>();

			const int NSplinePoints = 9; // * The spline is going to be TravelDuration long, bigger value - more interesting to watch
			for(int pointNum = 0; pointNum < NSplinePoints; ++pointNum)
				randomPoints.Add(Random.insideUnitCircle * Radius);

			// Repeating the first point closes each loop, so every spline gets 10 points, all
			// within Radius of the centre.
			randomPoints.Add(randomPoints[0]); // *  Mark the spine as cyclical

			_trajectories.Add(new Battle.TrajectoryMath.SplineTrajectory(
				TravelDuration, randomPoints.ToArray(), Assets.Scripts.AstroLords.Config.AppGlobalVariables.ServerTick, -1));
		}
	}

	private void Update() {
		for(int spriteNum = 0; spriteNum < NSprites; ++spriteNum)
			_sprites[spriteNum].localPosition = (Vector3) _trajectories[spriteNum].GetAtElapsedTime((long)(Time.time * 1000f));

	}
}
