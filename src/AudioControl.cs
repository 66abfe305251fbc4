using UnityEngine;

/// <summary>
/// Master volume (0 to 100) and mute of the game's sound.
/// </summary>
public class AudioControl : MonoBehaviour
{
    public int currentVolume = 100;
    private bool muted;

    public void setVolume(int volume)
    {
        currentVolume = volume;
        apply();
    }

    public void muteAudio(bool mute)
    {
        muted = mute;
        apply();
    }

    private void apply()
    {
        AudioListener.volume = muted ? 0 : currentVolume / 100f;
    }
}
