/// <summary>
/// Passed to the models' update handlers.
/// </summary>
public class GameEventArgs : System.EventArgs {
}
