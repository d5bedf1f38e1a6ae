/*
 * Bindable data for one growth stage after harvest: its stage index, the controls used in it, and
 * float scores for control efficacy, money, yield, environment and natural enemies. Each score
 * sits in a Property so that bound views follow changes.
 */
using Slash.Unity.DataBind.Core.Data;

public class PostHarvestGrowthStage : Context
{
    private readonly Property<int> stageProperty = new Property<int>();
    private readonly Property<float> controlEfficacyProperty = new Property<float>();
    private readonly Property<float> moneyProperty = new Property<float>();
    private readonly Property<float> yieldProperty = new Property<float>();
    private readonly Property<float> environmentProperty = new Property<float>();
    private readonly Property<float> naturalEnemiesProperty = new Property<float>();
    /// <summary>
    /// The collection reference is fixed and only readable from outside, but callers may add or
    /// remove controls in it.
    /// </summary>
    private Collection<CropControlInfo> controls = new Collection<CropControlInfo>();

    public int Stage
    {
        get { return this.stageProperty.Value; }
        set { this.stageProperty.Value = value; }
    }

    /// <summary>
    /// Returns the live collection, not a copy.
    /// </summary>
    public Collection<CropControlInfo> Controls
    {
        get { return this.controls; }
    }

    public float ControlEfficacy
    {
        get { return this.controlEfficacyProperty.Value; }
        set { this.controlEfficacyProperty.Value = value; }
    }

    public float Money
    {
        get { return this.moneyProperty.Value; }
        set { this.moneyProperty.Value = value; }
    }

    public float Yield
    {
        get { return this.yieldProperty.Value; }
        set { this.yieldProperty.Value = value; }
    }

    public float Environment
    {
        get { return this.environmentProperty.Value; }
        set { this.environmentProperty.Value = value; }
    }

    public float NaturalEnemies
    {
        get { return this.naturalEnemiesProperty.Value; }
        set { this.naturalEnemiesProperty.Value = value; }
    }
}
