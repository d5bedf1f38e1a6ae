/*
 * Moves the ScrollRect on this object to ResetPosition, a normalized position, whenever the
 * component is enabled.
 */
using UnityEngine;
using UnityEngine.UI;

public class UIScrollViewResetter : MonoBehaviour
{
    private ScrollRect scrollRect;

    public Vector2 ResetPosition = Vector2.zero;

    private void Awake()
    {
        this.scrollRect = this.GetComponent<ScrollRect>();
    }

    private void OnEnable()
    {
        this.scrollRect.normalizedPosition = this.ResetPosition;
    }
}
