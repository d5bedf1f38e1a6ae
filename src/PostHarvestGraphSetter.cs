/*
 * Draws the current crop's per-stage values as four line series on a UI graph: money, yield,
 * natural enemies and environment. On every enable the series are rebuilt from scratch with their
 * configured colors. Each toggle method flips one series on or off and marks the graph for redraw.
 */
using UnityEngine;

public class PostHarvestGraphSetter : MonoBehaviour
{
    [SerializeField] private UIGraph graph;

    [SerializeField] private Color moneyColor;
    [SerializeField] private Color yieldColor;
    [SerializeField] private Color naturalEnemiesColor;
    [SerializeField] private Color environmentColor;

    /// <summary>
    /// These are replaced with new objects in SetData, so toggles made before a re-enable do not
    /// carry over.
    /// </summary>
    private UIGraph.SeriesValues moneySeries = new UIGraph.SeriesValues();
    private UIGraph.SeriesValues yieldSeries = new UIGraph.SeriesValues();
    private UIGraph.SeriesValues naturalEnemiesSeries = new UIGraph.SeriesValues();
    private UIGraph.SeriesValues environmentSeries = new UIGraph.SeriesValues();

    void OnEnable()
    {
        if (WorldsManager.Instance.CurrentCrop == null)
        {
            return;
        }
        SetData(WorldsManager.Instance.CurrentCrop.GrowthStagesData);
    }

    private void SetData(Slash.Unity.DataBind.Core.Data.Collection<PostHarvestGrowthStage> stages)
    {
        // Clearing first keeps series from an earlier enable from piling up on the graph.
        this.graph.Series.Clear();

        this.moneySeries = new UIGraph.SeriesValues() { LineColor = this.moneyColor };
        this.yieldSeries = new UIGraph.SeriesValues() { LineColor = this.yieldColor };
        this.naturalEnemiesSeries = new UIGraph.SeriesValues() { LineColor = this.naturalEnemiesColor };
        this.environmentSeries = new UIGraph.SeriesValues() { LineColor = this.environmentColor };

        for (var i = 0; i < stages.Count; i++)
        {
            var cycle = stages[i];
            // Each point's x is the stage number. Money alone is clamped to 0..100, so 130 plots
            // at 100 and -20 at 0. The other series are plotted as they are.
            this.moneySeries.Values.Add(new Vector2(cycle.Stage,      Mathf.Clamp(cycle.Money, 0, 100)));
            this.yieldSeries.Values.Add(new Vector2(cycle.Stage,                  cycle.Yield));
            this.naturalEnemiesSeries.Values.Add(new Vector2(cycle.Stage,         cycle.NaturalEnemies));
            this.environmentSeries.Values.Add(new Vector2(cycle.Stage,            cycle.Environment));
        }

        this.graph.Series.Add(this.moneySeries);
        this.graph.Series.Add(this.yieldSeries);
        this.graph.Series.Add(this.naturalEnemiesSeries);
        this.graph.Series.Add(this.environmentSeries);
    }

    public void ToggleMoney()
    {
        this.moneySeries.Enabled = !this.moneySeries.Enabled;
        // Flipping the flag alone does not redraw; marking the vertices dirty makes the graph
        // rebuild its mesh.
        this.graph.SetVerticesDirty();
    }

    public void ToggleYield()
    {
        this.yieldSeries.Enabled = !this.yieldSeries.Enabled;
        this.graph.SetVerticesDirty();
    }

    public void ToggleNaturalEnemies()
    {
        this.naturalEnemiesSeries.Enabled = !this.naturalEnemiesSeries.Enabled;
        this.graph.SetVerticesDirty();
    }

    public void ToggleEnvironment()
    {
        this.environmentSeries.Enabled = !this.environmentSeries.Enabled;
        this.graph.SetVerticesDirty();
    }
}
