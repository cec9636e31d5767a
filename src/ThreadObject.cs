using System;
using System.Threading;

/// <summary>
/// Runs AsyncCall on a background thread each time Start is called. Abort stops calls that have
/// not begun yet; a call already running finishes.
/// </summary>
public class ThreadObject
{
	public event Action AsyncCall;

	private volatile bool _aborted;

	public void Start()
	{
		Thread thread = new Thread(Run);
		thread.IsBackground = true;
		thread.Start();
	}

	public void Abort()
	{
		_aborted = true;
	}

	private void Run()
	{
		Action call = AsyncCall;
		if (!_aborted && call != null)
		{
			call();
		}
	}
}
