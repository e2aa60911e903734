/*
 * Checks that TrackAnimator scrolls the x of "_TexOffset" on each renderer's own material as its
 * object moves along z. Two objects share one material; only the one that moves changes, and the
 * shared material keeps 0.5.
 */
using UnityEngine;
using Xunit;

public class TrackTests : GameTest
{
	[Fact]
	public void TrackScroll()
	{
		Start();
		Material shared = new Material();
		shared.SetVector("_TexOffset", new Vector4(0.5f, 0, 0, 0));
		GameObject moving = new GameObject("A"), still = new GameObject("B");
		moving.AddComponent<Renderer>().sharedMaterial = shared;
		still.AddComponent<Renderer>().sharedMaterial = shared;
		moving.AddComponent<TrackAnimator>();
		still.AddComponent<TrackAnimator>();

		moving.transform.position = new Vector3(0, 0, 1);
		Frames(2);

		// Moving one unit along z over two frames shifts the offset from 0.5 to 0.6, checked to
		// four decimal places.
		Assert.Equal(0.6f, moving.GetComponent<Renderer>().material.GetVector("_TexOffset").x, 4);
		Assert.Equal(0.5f, still.GetComponent<Renderer>().material.GetVector("_TexOffset").x);
		Assert.Equal(0.5f, shared.GetVector("_TexOffset").x);
	}
}
