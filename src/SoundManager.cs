/*
 * Keeps the sound state of the scene's SoundManager, which Awake publishes with muted set to the
 * inverse of the saved sound option. Play records every request in lastPlayed but logs it only
 * when the manager is neither muted nor paused. gameplayPaused is only stored.
 */
using UnityEngine;

public class SoundManager : MonoBehaviour
{
	private static SoundManager instance;

	public static SoundManager Instance
	{
		get { return instance; }
	}

	public bool muted = false;
	public bool paused = false;
	public bool gameplayPaused = false;
	public string lastPlayed = string.Empty;

	void Awake()
	{
		instance = this;
		muted = !GameData.LoadSound();
	}

	public void Play(string sound)
	{
		lastPlayed = sound;
		if (!muted && !paused)
		{
			Debug.Log("Sound: " + sound);
		}
	}

	public void PauseAllSounds()
	{
		paused = true;
	}

	public void ResumeAllSounds()
	{
		paused = false;
		gameplayPaused = false;
	}

	public void PauseGameplaySounds()
	{
		gameplayPaused = true;
	}

	public void Mute()
	{
		muted = true;
	}

	public void UnMute()
	{
		muted = false;
	}

	public void BackToHome()
	{
		ResumeAllSounds();
		Play("Menu");
	}
}
