using UnityEngine;

public class ball_voice : MonoBehaviour
{
    public AudioClip[] hit_sounds;
    public AudioClip[] happy_sounds;
    public AudioClip[] netral_sounds;
    private float cur_time;
    private float timer;
    public float min_time = 20;
    public float max_time = 120;
    private bool can_say;
    private AudioSource aud;
    private bool game_start;

    void Awake()
    {
        aud = GetComponent<AudioSource>();
    }
    void Update()
    {
        // The countdown runs while can_say is false; a skipped Say draws the next gap too.
        if(!can_say)
        {
            timer += Time.deltaTime;
            // cur_time starts at 0, so the first neutral line is tried on the first frame. Later
            // gaps are random, between min_time and max_time seconds.
            if(timer >= cur_time)
            {
                timer = 0;
                cur_time = Random.Range(min_time, max_time);
                can_say = true;
                Say(3);
            }
        }
    }
    
    void Pause(bool p)
    {
        if(p)
        {
            game_start = false;
        }
        else
        {
            game_start = true;
        }
    }
    
    /// <summary>
    /// Plays nothing while a clip is playing, while can_say is false, or before Pause(false) has
    /// set game_start. Every call clears can_say.
    /// </summary>
    void Say(int t)// 1-удар 2-радость 3-нетрал
    {
        if (!aud.isPlaying && can_say && game_start)
        {
            if (t == 1)
            {
                aud.PlayOneShot(hit_sounds[Random.Range(0, hit_sounds.Length)]);
            }
            if (t == 2)
            {
                aud.PlayOneShot(happy_sounds[Random.Range(0, happy_sounds.Length)]);
            }
            if (t == 3)
            {
                aud.PlayOneShot(netral_sounds[Random.Range(0, netral_sounds.Length)]);
            }
        }
        can_say = false;
    }
    
    /// <summary>
    /// Sets can_say first so a happy line can interrupt the countdown.
    /// </summary>
    public void Jump()
    {
        can_say = true;
        Say(2);
    }

    void SayHit()
    {
        can_say = true;
        Say(1);
    }
}
