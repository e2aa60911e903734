using UnityEngine;

/// <summary>
/// The state of the current run.
/// </summary>
public class GameAttribute : MonoBehaviour
{
	public static GameAttribute gameAttribute;

	public static GameAttribute Instance
	{
		get { return gameAttribute; }
	}

	public bool isPlaying = false;
	public bool pause = false;
	public bool suspended = false;
	public float life = 1;
	public int bill = 0;
	public float distance = 0;
	public int saveMeCount = 0;
	[SerializeField]
	private float speed = 10.0f;

	void Awake()
	{
		gameAttribute = this;
	}

	void Update()
	{
		if (isPlaying && !pause && life > 0)
		{
			distance += speed * Time.deltaTime;
		}
	}

	public void Pause()
	{
		pause = true;
	}
}
