using System.Linq;

public static class Utils
{
	/// <summary>
	/// Reverses text that holds Hebrew (U+0590-U+05FF) or Arabic (U+0600-U+06FF) letters; other
	/// text is returned as it is.
	/// </summary>
	public static string ReverseRTLString(string text)
	{
		if (!text.Any(c => c >= '\u0590' && c <= '\u06FF'))
		{
			return text;
		}
		return new string(text.Reverse().ToArray());
	}
}
