/*
 * Relays Unity's became-visible and became-invisible messages to the optional OnVisible and
 * OnInvisible actions, skipping unset ones.
 */
using UnityEngine;
using System;

public class Became : MonoBehaviour
{
	private void OnBecameVisible() {
		if (OnVisible != null)
		{
			OnVisible();
		}
	}

	private void OnBecameInvisible() {
		if (OnInvisible != null)
		{
			OnInvisible();
		}
	}

	public Action OnVisible;

	public Action OnInvisible;
}
