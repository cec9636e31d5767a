// Stand-in for the Flurry analytics SDK's answer to a logged event.
namespace Analytics
{
	public enum EventRecordStatus
	{
		Failed,
		Recorded
	}
}
