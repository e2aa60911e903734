using UnityEngine;

/// <summary>
/// Builds the track patterns; loading is complete once it has started.
/// </summary>
public class PatternSystem : MonoBehaviour
{
	public static PatternSystem instance;

	public static PatternSystem Instance
	{
		get { return instance; }
	}

	private bool loadingComplete = false;

	void Awake()
	{
		instance = this;
	}

	void Start()
	{
		loadingComplete = true;
	}

	public bool GetLoadingComplete()
	{
		return loadingComplete;
	}
}
