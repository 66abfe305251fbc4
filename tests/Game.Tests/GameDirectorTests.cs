using UnityEngine;
using Xunit;

public class GameDirectorTests : Scene
{
    [Theory]
    [InlineData(2048, 1536, 132, GameDirector.DEVICE.TABLET, ScreenOrientation.LandscapeLeft)]
    [InlineData(1080, 1920, 440, GameDirector.DEVICE.MOBILE, ScreenOrientation.Portrait)]
    public void AwakePicksTheDeviceFromTheScreenSize(int width, int height, float dpi, GameDirector.DEVICE device, ScreenOrientation orientation)
    {
        Screen.width = width;
        Screen.height = height;
        Screen.dpi = dpi;

        GameDirector director = new GameObject("GAME_DIRECTOR").AddComponent<GameDirector>();

        Assert.Equal(device, director.device);
        Assert.Equal(device == GameDirector.DEVICE.MOBILE, director.isMobile);
        Assert.Equal(orientation, Screen.orientation);
        Assert.Same(director, GameDirector.gameDirector);
    }
}
