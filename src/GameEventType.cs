/// <summary>
/// Kinds of game event; StateChanged is the only one.
/// </summary>
public enum GameEventType
{
	StateChanged
}
