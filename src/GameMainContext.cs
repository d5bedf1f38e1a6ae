/*
 * Bound money and environment values. AddMoney and RemoveMoney change Money by 10 through its
 * Property, so bound views see each change.
 */
using System;
using Slash.Unity.DataBind.Core.Data;
using Slash.Unity.DataBind.Core.Presentation;
using Slash.Unity.DataBind.UI.Unity;
using UnityEngine;
using UnityEngine.SceneManagement;

public class GameMainContext : Context
{
    private readonly Property<int> moneyProperty = new Property<int>();
    private readonly Property<int> environmentProperty = new Property<int>();

    public int Money
    {
        get { return this.moneyProperty.Value; }
        set { this.moneyProperty.Value = value; }
    }

    public int Environment
    {
        get { return this.environmentProperty.Value; }
        set { this.environmentProperty.Value = value; }
    }

    public void AddMoney()
    {
        // For example, 30 becomes 40 here, and 0 becomes -10 in RemoveMoney, since no bound is
        // applied.
        Money += 10;
    }
	
    public void RemoveMoney()
    {
        Money -= 10;
    }
}
