using System;
using System.Collections;

/// <summary>
/// Counts finished and successful parts of a job that has count parts.
/// </summary>
public class ExecutionCompletionToken
{
	int count;

	public int Completed { get; set; }
	public int Successes { get; set; }

	public ExecutionCompletionToken(int count)
	{
		this.count = count;
	}

	/// <summary>
	/// A coroutine: waits until every part is counted, then reports whether all succeeded.
	/// </summary>
	public IEnumerator WaitForCompletion(Action<bool> onComplete)
	{
		while (Completed < count)
		{
			yield return null;
		}
		onComplete(Successes == count);
	}
}
