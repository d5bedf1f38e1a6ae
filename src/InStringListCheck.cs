/*
 * Publishes true when the bound value's text equals an entry of a fixed string list, and re-checks
 * whenever that binding changes.
 */
using UnityEngine;

using Slash.Unity.DataBind.Core.Data;
using Slash.Unity.DataBind.Core.Presentation;

/// <summary>
///   Checks whether a text is contained in a list of strings.
/// </summary>
[AddComponentMenu("DalnoNor/Checks/[DB] InStringList Check")]
public class InStringListCheck : DataProvider
{
#region Fields

    public string[] StringList;
    public DataBinding StringText;

#endregion

#region Properties

    public override object Value
    {
        get
        {
            object val = StringText.Value;
            if (val == null) return false; //no text to check

            // Non-string values are compared by their ToString text, and matching is ordinal and
            // case-sensitive; for example, a bound int 5 matches the entry "5", but "Abc" does not
            // match "abc".
            string text = val.ToString();
            for (int i = 0; i < StringList.Length; i++)
            {
                if (StringList[i] == text)
                {
                    return true;
                }
            }

            return false;
        }
    }

#endregion

#region Methods

    protected void Awake()
    {
        this.AddBinding(this.StringText);
    }

    protected override void UpdateValue()
    {
        this.OnValueChanged(this.Value);
    }
    #endregion
}
