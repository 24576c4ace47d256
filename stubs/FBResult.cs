// Stand-in for the Facebook SDK's call result: the answer text, or an error.
public class FBResult
{
	public FBResult(string text, string error = null)
	{
		Text = text;
		Error = error;
	}

	public string Error { get; private set; }
	public string Text { get; private set; }
}
