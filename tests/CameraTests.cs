using Xunit;

public class CameraTests
{
	[Fact]
	public void StartingThePlayerInitialisesAndStartsTheCamera()
	{
		string output = PlayerRun.Run("wait 0.1");
		Assert.Contains("android: arcameraInitCamera(0)", output);
		Assert.Contains("android: arcameraStart()", output);
		Assert.Contains("android: getProjectionMatrix(0.3, 1000, 0)", output);
		Assert.Contains("android: ISARThemeStatus(-1)", output);
	}
}
