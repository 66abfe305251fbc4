/*
 * Checks that settings saved on the race server for a user are applied when the client joins. It
 * also checks that the client sends settings back only when something differs: one SAVE_SETTING on
 * joining, then another after the sound is switched off.
 */
using System.Linq;
using Network;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class SettingsTests : Scene
{
    [Fact]
    public void SavedSettingsAreAppliedAndOnlyChangedOnesAreSavedBack()
    {
        Server.RaceServer server = startRace();
        server.settings[1001] = new[] { 1, 80, 0, 2, 25, 1, 100, 0 };
        RaceView view = RaceView.joinedTo(server, 1001);
        SettingsPanel settings = view.ui.settings_panel.GetComponent<SettingsPanel>();

        Assert.True(PlayerLoop.RunUntil(() => sent(server, message.SAVE_SETTING).Count == 1));
        Assert.Equal(0, view.director.quality);
        Assert.Equal("Icons", settings.carDisplaySelector.transform.Find("VALUE").GetComponent<Text>().text);
        Assert.Equal("Driver initials", settings.carIconSelector.transform.Find("VALUE").GetComponent<Text>().text);
        // Only the third entry changed, from 0 to 1, so the saved-back array is the stored one
        // with that one change.
        Assert.Equal(new[] { 1, 80, 1, 2, 25, 1, 100, 0 }, server.settings[1001]);

        settings.soundSelector.onClick.Invoke();
        settings.saveSettings();
        Assert.Equal("Off", settings.soundSelector.transform.Find("VALUE").GetComponent<Text>().text);
        Assert.Equal(0, AudioListener.volume);
        Assert.True(PlayerLoop.RunUntil(() => server.settings[1001][0] == 0));
        Assert.Equal(2, sent(server, message.SAVE_SETTING).Count);
    }
}
