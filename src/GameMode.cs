/// <summary>
/// Endless play or a numbered stage, set per scene on GameResetter.
/// </summary>
public enum GameMode { Endless, Stage };
