/*
 * Coroutine helper that keeps at most one GameScreen active. OpenScreen first closes the current
 * screen, then activates the new one, waits for its opening routine and invokes the callback.
 */
using UnityEngine;
using System.Collections;
using DG.Tweening;

public class ScreenManager : MonoBehaviour
{
	private GameScreen currentScreen;
	
	public IEnumerator OpenScreen (GameScreen screen, System.Action callback)
	{
		// close the current screen
		yield return CloseScreen ();

		currentScreen = screen;
		currentScreen.gameObject.SetActive (true);
		yield return currentScreen.InternalOpen (this);

		// The callback is invoked without a null check, so callers must pass one.
		callback ();
	}

	public IEnumerator CloseScreen ()
	{
		if (currentScreen != null)
		{
			yield return currentScreen.InternalClose ();
			currentScreen.gameObject.SetActive (false);
		}

		// Cleared even when nothing was open, leaving the manager in the closed state.
		currentScreen = null;
	}
}
