/*
 * Wraps an IssueInfo as a data-binding context, exposing its name and icon read-only for bound
 * views.
 */
using Slash.Unity.DataBind.Core.Data;
using UnityEngine;

public class CropHistoryItemIssue : Context {

    private IssueInfo info;

    public CropHistoryItemIssue(IssueInfo info) {
        this.info = info;
    }

    /// <summary>
    /// All three getters read the wrapped object, which this class never replaces.
    /// </summary>
    public IssueInfo Info {
        get { return info; }
    }

    public string Name {
        get { return info.Name; }
    }

    public Sprite Icon {
        get { return info.Icon; }
    }
}
