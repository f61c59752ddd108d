/// <summary>
/// Answers every crossdomain policy load with true, ignoring the address, port and time limit.
/// </summary>
public class CrossdomainPolicyController
{
	// ============================================================================
	public static bool LoadCrossdomain( string address, int port, int timeLimitMilliseconds )
	{
		return true;
	}
}
