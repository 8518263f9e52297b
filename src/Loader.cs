using UnityEngine;

/// <summary>
/// The loading view on the UI object "Loading"; SetState shows or hides it.
/// </summary>
public class Loader : MonoBehaviour
{
	public enum LoaderState
	{
		Show,
		Hide,
	}

	public void SetState(LoaderState state)
	{
		gameObject.SetActiveRecursively(state == LoaderState.Show);
	}
}
