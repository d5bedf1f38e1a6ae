/*
 * Each frame, fades the card's CanvasGroup by how far its combined x offset, its own plus its
 * parent's, sits from zero.
 */
using UnityEngine;
public class CardViewAlpha : MonoBehaviour
{
    private CanvasGroup canvasGroup;
    [SerializeField]
    private float alphaFalloffDistance = 250;
    [SerializeField]
    private bool squareAlpha = true;

    // Use this for initialization
    void Awake ()
    {
		canvasGroup = GetComponent<CanvasGroup>();
	}
    // Update is called once per frame
    void Update ()
    {
        RectTransform parent = transform.parent as RectTransform;
        var xPosition = parent.localPosition.x + transform.localPosition.x;
        // With falloff 250, an x of 125 gives 0.5, squared to 0.25.
        var targetAlpha = Mathf.Clamp01(1f - Mathf.Abs(xPosition) / alphaFalloffDistance);
        canvasGroup.alpha = squareAlpha ? targetAlpha * targetAlpha : targetAlpha;
    }
}
