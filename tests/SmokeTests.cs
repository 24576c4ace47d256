using Xunit;
public class SmokeTests : GameTest
{
	[Fact]
	public void SignsIn()
	{
		SignIn();
		Assert.Contains(Logs, l => l.Contains("viber_login"));
	}
}
