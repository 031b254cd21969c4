using UnityEngine;

// Music, effects and voice; one player kept across screens
public class SoundPlayer : MonoBehaviour
{
	static SoundPlayer player;
	public AudioSource musicAudio;
	AudioSource soundAudio;
	AudioClip clickClip;

	public static SoundPlayer Player { get { return player = EngineBehaviour.Keep(player); } }

	void Awake()
	{
		musicAudio = gameObject.AddComponent<AudioSource>();
		soundAudio = gameObject.AddComponent<AudioSource>();
		clickClip = new LocalResources("Interface").GetObject<AudioClip>("click");
	}

	public void Play(AudioClip clip, bool loop)
	{
		musicAudio.clip = clip;
		musicAudio.loop = loop;
		musicAudio.Play();
	}

	// an effect, or a voice (voice: true) that stops the voice before it
	public void PlayOneShot(AudioClip clip, bool voice = false)
	{
		if (!clip)
		{
			return;
		}
		if (voice)
		{
			soundAudio.Stop();
			soundAudio.clip = clip;
			soundAudio.Play();
		}
		else
		{
			soundAudio.PlayOneShot(clip);
		}
	}

	public void Click()
	{
		PlayOneShot(clickClip);
	}

	public void Stop()
	{
		musicAudio.Stop();
	}

	public void Pause()
	{
		musicAudio.Pause();
	}
}
