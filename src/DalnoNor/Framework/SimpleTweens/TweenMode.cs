namespace DalnoNor.Framework.SimpleTweens
{
    /// <summary>
    /// Normal tweens StartValue to EndValue; Offset moves by StartValue..EndValue from the value the
    /// tween began at; TargetEnd goes from the value the tween began at to EndValue.
    /// </summary>
    public enum TweenMode
    {
        Normal,
        Offset,
        TargetEnd
    }
}
