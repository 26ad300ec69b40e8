/*
 * Plays the audio source at a given index and remembers it, so the most recently started source
 * can be stopped later.
 */
using UnityEngine;

public class CombatAudioController : MonoBehaviour {
    public AudioSource[] audioList;
    private AudioSource curPlayingAudio;
    
    public void play_ref_audio(int audioIndex)
    {
        curPlayingAudio = audioList[audioIndex];
        audioList[audioIndex].Play();
    }


    public void stop_current_audio()
    {
        if (curPlayingAudio != null) curPlayingAudio.Stop();
    }
}
