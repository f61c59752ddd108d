/*
 * Start and end positions of a star-map mission move, plus a returning flag.
 */
namespace AstroLords.UI.Oort
{
	public struct StarMapMissionMovement
	{
		public UnityEngine.Vector3 startPosition;

		public UnityEngine.Vector3 endPosition;

		public float k;

		public bool isReturning;
	}
}
