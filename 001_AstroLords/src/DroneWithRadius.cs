/*
 * Ship whose init also reads an integer "radius" from the command into CircleRadius.
 */
using Astrolords.Datatypes;

using Battle;

public class DroneWithRadius : ShipBase
{
	public float CircleRadius { get; private set; }

	public override void Init(CommandData data)
	{
		base.Init(data);

		CircleRadius = data.GetInt("radius");
	}
}
