using System.Collections;
using UnityEngine;

public class GameScreen : MonoBehaviour
{
	protected ScreenManager screenManager;

    // Called just before the screen is shown.
    public virtual IEnumerator InternalOpen(ScreenManager sm)
    {
        screenManager = sm;
        yield break;
    }

    // Called just before the screen is closed.
    public virtual IEnumerator InternalClose()
    {
        yield break;
    }

    public delegate void ScreenOpenCompleteHandler();
    public delegate void ScreenCloseCompleteHandler();
}
