/*
 * GameDirector's start-up is checked on a fresh GAME_DIRECTOR object: the device and orientation
 * it picks from screen values set beforehand, and that two taps of escape request a quit.
 */
using UnityEngine;
using Xunit;

public class GameDirectorTests : Scene
{
    [Theory]
    [InlineData(2048, 1536, 132, GameDirector.DEVICE.TABLET, ScreenOrientation.LandscapeLeft)]
    [InlineData(1080, 1920, 440, GameDirector.DEVICE.MOBILE, ScreenOrientation.Portrait)]
    public void AwakePicksTheDeviceFromTheScreenSize(int width, int height, float dpi, GameDirector.DEVICE device, ScreenOrientation orientation)
    {
        // The screen values are set before AddComponent, because the device is picked while the
        // component wakes.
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

public class QuitTests : Scene
{
    static void tap(string key)
    {
        Input.Press(key);
        PlayerLoop.Frame();
        Input.Release(key);
        PlayerLoop.Frame();
    }

    [Fact]
    public void EscapeTwiceQuits()
    {
        new GameObject("GAME_DIRECTOR").AddComponent<GameDirector>();
        tap("escape");
        Assert.False(PlayerLoop.quitRequested);
        tap("escape");
        Assert.True(PlayerLoop.quitRequested);
    }
}
