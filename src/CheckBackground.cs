/*
 * Rescales the assigned transform every frame to follow the camera's orthographic size.
 */
using UnityEngine;

public class CheckBackground : MonoBehaviour
{
	[SerializeField]
	private Transform ThisTransform;

	[SerializeField]
	private Camera MainCamera;

	private void Start()
	{
	}

	private void Update()
	{
		// Size 5 gives scale 0.5.
		ThisTransform.localScale = Vector3.one * MainCamera.orthographicSize / 10f;
	}
}
