// Stand-in for the Facebook SDK's call result: the answer text, or an error.
public class FBResult
{
	public string Error { get; }
	public string Text { get; }
}
