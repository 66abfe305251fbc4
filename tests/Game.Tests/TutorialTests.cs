/*
 * Checks the first-run tutorial: after one frame the first page and the panel show and
 * tutorialsShown is stored as 1 in the fresh settings file. Each continue click moves to the next
 * page, the last one closes the panel and shows the viewer, and quitApp raises the loop's quit
 * flag.
 */
using UnityEngine;
using Xunit;

public class TutorialTests : Scene
{
    [Fact]
    public void TheFirstRunShowsThePagesInTurnAndThenTheRaceView()
    {
        RaceView view = new RaceView();
        GameObject[] pages = { new GameObject("PAGE_1"), new GameObject("PAGE_2") };
        view.ui.allTutorials = pages;
        view.viewer.PreInit();
        PlayerLoop.Frame();
        Assert.True(pages[0].activeSelf);
        Assert.True(view.ui.tutorialPanel.activeSelf);
        Assert.Equal(1, PlayerPrefs.GetInt("tutorialsShown"));

        view.ui.tutorialContinueBtnClicked();
        Assert.False(pages[0].activeSelf);
        Assert.True(pages[1].activeSelf);
        view.ui.tutorialContinueBtnClicked();
        Assert.False(view.ui.tutorialPanel.activeSelf);
        Assert.Equal(UI_Container.SCREENSHOWN.VIEWER, view.ui.m_screenShown);

        view.ui.quitApp();
        Assert.True(PlayerLoop.quitRequested);
    }
}
