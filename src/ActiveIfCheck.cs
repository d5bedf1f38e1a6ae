/*
 * Turns a target GameObject on or off depending on whether every pair of bound values matches, and
 * publishes that result as its own boolean value. Awake registers both bindings of each condition,
 * so a change to any of them leads to UpdateValue. UpdateValue reads Value, sets the target's
 * active state and raises the value change. Value walks the conditions in order and stops at the
 * first pair that does not match. Matching is done by CheckValues, which converts the second value
 * to the first value's type before comparing.
 */
using System;

using UnityEngine;

using Slash.Unity.DataBind.Core.Data;
using Slash.Unity.DataBind.Core.Presentation;
using Slash.Unity.DataBind.Core.Utils;

/// <summary>
///   Activates the target if all condition values are equal.
/// </summary>
[AddComponentMenu("Data Bind/Foundation/Checks/[DB] Active If Check")]
public class ActiveIfCheck : DataProvider
{
    #region Public Types

    /// <summary>
    /// One pair of bindings whose values must match for the target to be active; it is serializable
    /// so the pairs can be edited in the inspector.
    /// </summary>
    [Serializable]
    public class ActiveIfCondition
    {
        #region Public Fields

        public DataBinding First;

        public DataBinding Second;

        #endregion
    }

    #endregion

    #region Public Fields

    public GameObject Target;
    public ActiveIfCondition[] Conditions;

    #endregion

    #region Public Properties

    public override object Value
    {
        get
        {
            return this.CheckAllValues();
        }
    }

    #endregion

    #region Methods

    protected void Awake()
    {
        foreach (ActiveIfCondition condition in this.Conditions)
        {
            this.AddBinding(condition.First);
            this.AddBinding(condition.Second);
        }
    }

    protected override void UpdateValue()
    {
        // The check runs here and again for OnValueChanged below; with an empty Conditions array
        // it yields true, so the target is activated.
        bool activate = (bool)this.Value;
        if (this.Target != null)
        {
            this.Target.SetActive(activate);
        }
        this.OnValueChanged(this.Value);
    }

    private bool CheckAllValues()
    {
        bool result = true;
        foreach (ActiveIfCondition condition in this.Conditions)
        {
            if (!CheckValues(condition.First.Value, condition.Second.Value))
            {
                result = false;
                break;
            }
        }
        return result;
    }

    private static bool CheckValues(object firstValue, object secondValue)
    {
        // Reference equality comes first, so the same object, or two nulls, match without any
        // conversion.
        if (firstValue == secondValue)
        {
            return true;
        }
        if (firstValue == null && secondValue == null)
        {
            return true;
        }
        if (firstValue == null && secondValue != null)
        {
            return false;
        }
        // Example: first is the int 3 and second is the string "3"; ChangeType turns the string
        // into 3 and Equals returns true, while "abc" throws FormatException and gives false.
        Type type = firstValue.GetType();
        try
        {
            object obj = Convert.ChangeType(secondValue, type);
            return firstValue.Equals(obj);
        }
        catch (InvalidCastException)
        {
            // Convert.ChangeType cannot turn a string into an enum type and throws
            // InvalidCastException, so a string that names an enum member is parsed here instead
            // and compared with the first value.
            if (ReflectionUtils.IsEnum(type) && secondValue is string)
            {
                try
                {
                    object secondEnum = Enum.Parse(type, (string)secondValue);
                    return object.Equals(firstValue, secondEnum);
                }
                catch (Exception e) when (e is ArgumentException || e is OverflowException)
                {
                    // A string that names no member of the enum does not match.
                    return false;
                }
            }
            // Any other failed conversion does not match.
            return false;
        }
        catch (Exception e) when (e is FormatException || e is OverflowException)
        {
            // A string that does not read as the first value's type does not match.
            return false;
        }
    }
    #endregion
}
