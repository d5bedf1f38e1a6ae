using UnityEngine;
using Slash.Unity.DataBind.Core.Data;

public class UIScrollViewItemSelector : MonoBehaviour
{
    private ISelectableContext currentSelection;

    /// <summary>
    /// Keeps at most one selected context; passing null, or a context that cannot be selected,
    /// clears the selection.
    /// </summary>
    public void OnItemSelected(Context context)
    {
        // Just need to make sure the object being passed is a really selectable context.
        ISelectableContext potentialSelection = context as ISelectableContext;

        // The last object selected was reset
        if (this.currentSelection != null && potentialSelection != this.currentSelection)
        {
            this.currentSelection.Selected = false;
        }

        // We are deselecting everything
        if (potentialSelection == null)
        {
            this.currentSelection = null;
            return;
        }

        this.currentSelection = potentialSelection;
        this.currentSelection.Selected = true;
    }
}
