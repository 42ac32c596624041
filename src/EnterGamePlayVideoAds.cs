/*
 * Declares a timer and a flag; its Start and Update methods run no code.
 */
using UnityEngine;

public class EnterGamePlayVideoAds : MonoBehaviour
{
	private float timer;

	private bool isPlayVideoAds;

	private void Start()
	{
	}

	private void Update()
	{
	}
}
