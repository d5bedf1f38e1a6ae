/*
 * Builds all of one problem card's display text in the constructor from an IssueInfo: names, type,
 * severity and spread bands with their colours, weather multipliers, related issues, other hosts,
 * survival methods, dormancy and hints. Band text and colours come from the FoundProblemCardData
 * resource, loaded on each construction, so that asset needs at least three severities and five
 * spreads. Empty lists fall back to the PROBLEM_CARD_NA string. Dormancy is SurvivalTurns divided
 * by 6 and rounded up, so 7 turns shows 2.
 */
using System.Linq;
using System.Collections.Generic;
using DalnoNor.Framework.Localization;
using Slash.Unity.DataBind.Core.Data;
using UnityEngine;

public class FoundProblemStateItem : Context
{
    private FoundProblemCardData foundProblemData;

    public FoundProblemStateItem(IssueInfo info)
    {
        this.foundProblemData =
            Resources.Load<FoundProblemCardData>("FoundProblemCardData");

        LocalizationManager lm = LocalizationManager.Get();

        // CommonName is looked up in the manager by key, while Type uses the enum's own
        // localization.
        Icon = info.Icon;
        CommonName = lm.GetString(info.NameLocKey);
        Type = info.IssueType.ToLocString();
        ScientificName = info.ScientificName;

        //Severity
        FoundProblemCardData.Severity severity = CalculateSeverity(info);

        // Severity and spread text are localized from the chosen band's key, and the colours are
        // used exactly as stored.
        Severity = lm.GetString(severity.LocKey);
        SeverityColor = severity.Color;

        //Spread Speed
        FoundProblemCardData.Spread speed = CalculateSpreadSpeed(info);
        SpreadSpeed = lm.GetString(speed.LocKey);
        SpreadColor = speed.Color;
        SpreadType = lm.GetString(CalculateSpreadType(info));

        //SpreadMultipler
        List<string> multiplers = new List<string>();
        // Each weather modifier can add its weather type, moisture and temperature. Values of 0 or
        // None are skipped. A label already in the list, compared after localization, is logged as
        // an error and left out, so the joined text holds each label once.
        for (int i = 0; i < info.WeatherStates.Length; i++)
        {
            IssueWeatherModifier modifier = info.WeatherStates[i];

            if (modifier.WeatherType != 0 && modifier.WeatherType != WeatherType.None)
            {
                if (multiplers.Contains(modifier.WeatherType.ToLocString()))
                {
                    Debug.LogError("IssueInfo contains duplicate state data", info);
                }
                else
                {
                    multiplers.Add(modifier.WeatherType.ToLocString());
                }
            }

            if (modifier.Moisture != 0 && modifier.Moisture != WeatherMoisture.None)
            {
                if (multiplers.Contains(modifier.Moisture.ToLocString()))
                {
                    Debug.LogError("IssueInfo contains duplicate state data", info);
                }
                else
                {
                    multiplers.Add(modifier.Moisture.ToLocString());
                }
            }

            if (modifier.Temp != 0 && modifier.Temp != WeatherTemp.None)
            {
                if (multiplers.Contains(modifier.Temp.ToLocString()))
                {
                    Debug.LogError("IssueInfo contains duplicate state data", info);
                }
                else
                {
                    multiplers.Add(modifier.Temp.ToLocString());
                }
            }
        }

        if (multiplers.Count > 0)
        {
            // For example, labels A and B are joined as "A, B".
            SpreadMultiplers = string.Join(", ", multiplers.ToArray());
        }
        else
        {
            SpreadMultiplers = LocalizationManager.Get().GetString("PROBLEM_CARD_NA");
        }

        //Associations (SubIssues)      
        string[] subIssueAsArray = (from item in info.SubIssues select item.IssueToSpawn.Name).ToArray();
        // Associations lists the names of the issues this one can spawn.
        if (subIssueAsArray.Length > 0)
        {
            Associations = string.Join(", ", subIssueAsArray);
        }
        else
        {
            Associations = LocalizationManager.Get().GetString("PROBLEM_CARD_NA");
        }

        //OtherHosts
        string[] otherHosts = (from item in info.GetAllHosts() select item.Name).ToArray();
        if (otherHosts.Length == 0)
        {
            OtherHosts = LocalizationManager.Get().GetString("PROBLEM_CARD_NA");
        }
        else
        {
            OtherHosts = string.Join(", ", otherHosts);
        }

        //SurvivalStates
        string[] survivalStates = (from item in info.SurvivalMethods select item.ToLocString()).ToArray();
        if (survivalStates.Length > 0)
        {
            SurvivalStates = string.Join(", ", survivalStates);
        }
        else
        {
            SurvivalStates = LocalizationManager.Get().GetString("PROBLEM_CARD_NA");
        }

        //DormancyPeriod
        DormancyPeriod = lm.GetFormatted("DORMANCY_PERIOD_VALUE", Mathf.CeilToInt(info.SurvivalTurns / 6f));

        //Information
        Information = lm.GetString(info.InfoLocKey);

        //Hints
        PreventionHint = lm.GetString(info.PreventionHintLocKey);
        GrowthStageHint = lm.GetString(info.GrowthStageHintLocKey);
    }

    /// <summary>
    /// The Property backing ViewInformation lets bound views see the changes made by
    /// OpenInformation and CloseInformation.
    /// </summary>
    private readonly Property<bool> viewInformationProperty = new Property<bool>();

    public Sprite Icon { get; set; }

    public string CommonName { get; set; }

    public string Type { get; set; }

    public string ScientificName { get; set; }

    public string Severity { get; set; }

    public Color SeverityColor { get; set; }

    public string SpreadSpeed { get; set; }

    public Color SpreadColor { get; set; }

    public string SpreadType { get; set; }

    public string SpreadMultiplers { get; set; }

    public string Associations { get; set; }

    public string SurvivalStates { get; set; }

    public string DormancyPeriod { get; set; }

    public string OtherHosts { get; set; }

    public string Information { get; set; }

    public string PreventionHint { get; set; }

    public string GrowthStageHint { get; set; }

    public bool ViewInformation
    {
        get { return this.viewInformationProperty.Value; }
        set { this.viewInformationProperty.Value = value; }
    }

    /// <summary>
    /// Adds up the damage of every following stage across all infection stages, then bands the
    /// total: up to 4 gives Severitys[0], up to 6 gives Severitys[1] and above 6 gives
    /// Severitys[2]. For example, damages 2 and 3 sum to 5 and pick index 1. An issue with no
    /// stages scores 0 and gets index 0.
    /// </summary>
    public FoundProblemCardData.Severity CalculateSeverity(IssueInfo issue)
    {
        float score = 0;

        for (int i = 0; i < issue.InfectionStages.Length; i++)
        {
            IssueInfectionStage stage = issue.InfectionStages[i];

            for (int j = 0; j < stage.FollowingStages.Length; j++)
            {
                score += stage.FollowingStages[j].Damage;
            }
        }

        if (score <= 4f)
        {
            return this.foundProblemData.Severitys[0];
        }
        else if (score <= 6f)
        {
            return this.foundProblemData.Severitys[1];
        }
        else
        {
            return this.foundProblemData.Severitys[2];
        }
    }

    /// <summary>
    /// Bands SpreadSpeed plus NewIncidences: 0 gives Spreads[0], 1–2 gives index 1, 3–4 index 2,
    /// 5–6 index 3, and 7 or more index 4. For example, speed 2 and incidences 3 sum to 5 and pick
    /// index 3.
    /// </summary>
    public FoundProblemCardData.Spread CalculateSpreadSpeed(IssueInfo issue)
    {
        int score = issue.SpreadSpeed + issue.NewIncidences;

        if (score == 0)
        {
            return this.foundProblemData.Spreads[0];
        }
        else if (score <= 2)
        {
            return this.foundProblemData.Spreads[1];
        }
        else if (score <= 4)
        {
            return this.foundProblemData.Spreads[2];
        }
        else if (score <= 6)
        {
            return this.foundProblemData.Spreads[3];
        }
        else
        {
            return this.foundProblemData.Spreads[4];
        }
    }

    /// <summary>
    /// Returns a localization key by comparing the two counts: a higher SpreadSpeed means adjacent,
    /// a higher NewIncidences means random, both zero means nil, and equal nonzero values mean
    /// mixed, so 2 and 2 gives mixed.
    /// </summary>
    public string CalculateSpreadType(IssueInfo issue)
    {
        if (issue.SpreadSpeed > issue.NewIncidences)
        {
            return "SPREAD_TYPE_ADJACENT";
        }
        else if (issue.SpreadSpeed < issue.NewIncidences)
        {
            return "SPREAD_TYPE_RANDOM";
        }
        else if (issue.SpreadSpeed == 0)
        {
            return "SPREAD_TYPE_NIL";
        }
        else
        {
            return "SPREAD_TYPE_MIXED";
        }
    }

    public void OpenInformation()
    {
        this.ViewInformation = true;
    }

    public void CloseInformation()
    {
        this.ViewInformation = false;
    }
}
