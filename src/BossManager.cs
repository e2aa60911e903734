/*
 * Keeps the latest awakened manager in Instance, which is null until Awake.
 */
using UnityEngine;

public class BossManager : MonoBehaviour
{
	private static BossManager instance;

	public static BossManager Instance
	{
		get { return instance; }
	}

	public bool BossIsOnScene = false;
	public int GameLevel = 1;

	void Awake()
	{
		instance = this;
	}
}
