// Stand-in for the Supersonic ad SDK's entry point: the agent that shows ads.
public static class Supersonic
{
	private static SupersonicAgent _agent = new SupersonicAgent();

	public static SupersonicAgent Agent
	{
		get { return _agent; }
	}

	// Stand-in only: no video available, no listeners.
	public static void ResetState()
	{
		_agent = new SupersonicAgent();
		SupersonicEvents.ResetState();
	}
}
