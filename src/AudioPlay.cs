/*
 * Plays the game's short sound effects through one AudioSource, kept alive across scenes as a
 * single shared instance that static helpers such as Common's sound methods call into.
 */
using UnityEngine;

// helper for audio


[RequireComponent(typeof(AudioSource))]
public class AudioPlay : MonoBehaviour
{

    [SerializeField]
    private AudioClip clickClip;

    [SerializeField]
    private AudioClip wrongClip;

    [SerializeField]
    private AudioClip rightClip;

    [SerializeField]
    private AudioClip timeOutClip;

    [SerializeField]
    private AudioClip alertClip;

    [SerializeField]
    private AudioClip disappearClip;


    public AudioSource myAudio;
    public static AudioPlay Inst;

    private void Awake()
    {
        // The first instance claims Inst and survives scene loads; any later copy, for example
        // from reloading a scene that contains it, destroys itself so sounds come from one source.
        if (Inst == null)
        {
            Inst = this;
            DontDestroyOnLoad(this.gameObject);
        }
        else if (Inst != this)
        {
            Destroy(this.gameObject);
        }
    }

    // Use this for initialization
    void Start()
    {
        myAudio = GetComponent<AudioSource>();
    }

    public void PlayClick()
    {
        // PlayOneShot lets clips overlap instead of cutting off the one already playing.
        myAudio.PlayOneShot(clickClip);
    }

    public void PlayWrong()
    {
        myAudio.PlayOneShot(wrongClip);
    }

    public void PlayRight()
    {
        myAudio.PlayOneShot(rightClip);
    }

    public void PlayTimeOut()
    {
        myAudio.PlayOneShot(timeOutClip);
    }

    public void PlayAlert()
    {
        myAudio.PlayOneShot(alertClip);
    }

    public void PlayDisappear()
    {
        myAudio.PlayOneShot(disappearClip);
    }
}
