// Stands in for the UI kit's draw call: a plain stand-in that only names the ways a panel can clip its
// widgets. Nothing is drawn.
public class UIDrawCall
{
	public enum Clipping
	{
		None,
		HardClip,
		AlphaClip,
		SoftClip,
	}
}
