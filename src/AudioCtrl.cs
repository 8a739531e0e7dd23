/*
 * Plays sound effects from one object that registers itself as the static instance in Awake and
 * survives scene loads. Clicks replay the shared onClickAS, so a new click restarts it. Every
 * other effect clones effectsAS under this transform, plays its clip on the clone and schedules
 * the clone's destruction, so effects can overlap. The cloning methods return early when their
 * clip is null or combos is empty.
 */
using UnityEngine;

public class AudioCtrl : MonoBehaviour
{
    /// <summary>
    /// Set by the latest Awake, so a second AudioCtrl that wakes replaces the first; GetInstance
    /// returns null before any Awake has run.
    /// </summary>
    private static AudioCtrl instance;
    public AudioClip[] combos;
    public AudioClip reward;
    public AudioClip win;
    public AudioClip clear;
    public AudioClip select;
    public AudioSource bgmAS;
    public AudioSource effectsAS;
    public AudioSource onClickAS;

    public static AudioCtrl GetInstance()
    {
        return instance;
    }

    private void Awake()
    {
        instance = this;
    }

    private void Start()
    {
        DontDestroyOnLoad(this);
    }

    public void PlayClickAudio()
    {
        onClickAS.Play();
    }

    public void PlayRewardAudio()
    {
        if (reward == null)
        {
            return;
        }
        var audio = Instantiate(effectsAS, transform);
        audio.clip = reward;
        audio.Play();
        // Destroy targets the clone's whole GameObject, not only its AudioSource.
        Destroy(audio.gameObject, audio.clip.length);
    }

    public void PlayWinAudio()
    {
        if (win == null)
        {
            return;
        }
        var audio = Instantiate(effectsAS, transform);
        audio.clip = win;
        audio.Play();
        Destroy(audio.gameObject, audio.clip.length);
    }

    public void PlayClearAudio()
    {
        if (clear == null)
        {
            return;
        }
        var audio = Instantiate(effectsAS, transform);
        audio.clip = clear;
        audio.Play();
        // The lifetime is a fixed one second, unlike reward and win, so a clip longer than a
        // second stops when the clone is destroyed.
        Destroy(audio.gameObject, 1);
    }

    public void PlayComboAudio(int index)
    {
        if (combos.Length == 0)
        {
            return;
        }
        var audio = Instantiate(effectsAS, transform);
        // The check above only rules out an empty array, so callers keep index between 0 and
        // combos.Length - 1.
        audio.clip = combos[index];
        audio.Play();
        Destroy(audio.gameObject, 1);
    }

    public void PlaySelectAudio()
    {
        if (select == null)
        {
            return;
        }
        var audio = Instantiate(effectsAS, transform);
        audio.clip = select;
        audio.Play();
        Destroy(audio.gameObject, 1);
    }
}
