/// <summary>
/// Base class for per-tile modifiers with an optional turn limit: Tick counts the limit down and
/// returns false on the turn it reaches zero, and true otherwise.
/// </summary>
public abstract class TileModifier
{
    /// <summary>
    /// -1 means unlimited, since Tick never decrements a value at or below zero; with 2, the first
    /// Tick returns true and the second returns false.
    /// </summary>
    protected int lastsNumTurns = -1;
    public abstract TileModifierType Type { get; }

    public virtual bool Tick(CropTile tile, CropSimulation sim)
    {
        if (lastsNumTurns > 0)
        {
            lastsNumTurns--;
            if (lastsNumTurns == 0)
            {
                return false;
            }
        }
        return true;
    }
}

public class ModSeveritySpread : TileModifier
{
    public override TileModifierType Type
    {
        get { return TileModifierType.SeveritySpread; }
    }

    public override bool Tick(CropTile tile, CropSimulation sim)
    {
        return base.Tick(tile, sim);
    }
}
