/// <summary>
/// Game state with no context or entry logic; its constructor only calls the base.
/// </summary>
public class LogoSplashState : GameStateBase
{
    public LogoSplashState()
        : base()
    {

    }
}
