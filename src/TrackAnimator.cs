/*
 * Scrolls this object's material texture offset along x on each physics step in which the object
 * has moved.
 */
using UnityEngine;

public class TrackAnimator : MonoBehaviour
{

	Material mat;
	Vector3 texOffset;
	Vector3 lastPosition;

	public float speed = 10.0f;

	void Awake ()
	{
		mat = GetComponent<Renderer>().material;
		texOffset = mat.GetVector ("_TexOffset");
		lastPosition = transform.position;
	}

	void FixedUpdate ()
	{
		if (!transform.position.Equals (lastPosition)) {
			// The step is fixed whatever the distance moved: speed 10 adds 0.1 per step.
			texOffset.x += 0.01f * speed;

			mat.SetVector ("_TexOffset", texOffset);

			lastPosition = transform.position;
		}

	}

}
