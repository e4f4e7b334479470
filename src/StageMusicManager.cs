/*
 * Keeps one music player alive across scene loads and fades stage tracks in and out. The first
 * instance becomes Instance and survives scene loads; any later copy destroys itself.
 * PlayStageMusic cuts the current track and fades the chosen one in over fadeInDuration. StopMusic
 * cuts any fade under way, fades out over fadeOutDuration and then restores the volume it started
 * from.
 */
using System.Collections;
using UnityEngine;

public class StageMusicManager : MonoBehaviour
{
    [Header("Audio Settings")]
    [SerializeField] private AudioSource musicSource;
    [SerializeField] private AudioClip stage1Music;
    [SerializeField] private AudioClip stage2Music;
    [SerializeField] private float fadeOutDuration = 1f;
    [SerializeField] private float fadeInDuration = 1f;

    public static StageMusicManager Instance { get; private set; }

    private void Awake()
    {
        // Set up singleton pattern
        if (Instance == null)
        {
            Instance = this;
            DontDestroyOnLoad(gameObject);
        }
        else
        {
            Destroy(gameObject);
            return;
        }

        // A source created here loops and stays silent until played, so stage tracks repeat even
        // when no source was assigned.
        if (musicSource == null)
        {
            musicSource = gameObject.AddComponent<AudioSource>();
            musicSource.loop = true;
            musicSource.playOnAwake = false;
        }
    }

    public void PlayStageMusic(int stageNumber)
    {
        if (musicSource.isPlaying)
        {
            StopAllCoroutines();
            musicSource.Stop();
        }

        // Only 1 selects stage1Music; any other number, such as 2 or 0, selects stage2Music.
        AudioClip clipToPlay = stageNumber == 1 ? stage1Music : stage2Music;
        
        if (clipToPlay == null)
        {
            Debug.LogWarning($"No music assigned for stage {stageNumber}");
            return;
        }

        // Start playing the new music
        StartCoroutine(FadeInMusic(clipToPlay));
    }

    public void StopMusic()
    {
        StopAllCoroutines();
        StartCoroutine(FadeOutMusic());
    }

    private IEnumerator FadeInMusic(AudioClip newClip)
    {
        musicSource.clip = newClip;
        musicSource.Play();

        float elapsedTime = 0f;
        musicSource.volume = 0f;

        while (elapsedTime < fadeInDuration)
        {
            elapsedTime += Time.deltaTime;
            // Volume rises linearly, so with a 1 second fade it is 0.25 after a quarter second;
            // the assignment after the loop sets it to exactly 1.
            musicSource.volume = elapsedTime / fadeInDuration;
            yield return null;
        }

        musicSource.volume = 1f;
    }

    private IEnumerator FadeOutMusic()
    {
        float startVolume = musicSource.volume;
        float elapsedTime = 0f;

        while (elapsedTime < fadeOutDuration)
        {
            elapsedTime += Time.deltaTime;
            musicSource.volume = Mathf.Lerp(startVolume, 0f, elapsedTime / fadeOutDuration);
            yield return null;
        }

        musicSource.Stop();
        musicSource.volume = startVolume; // Reset volume for next playback
    }
}
