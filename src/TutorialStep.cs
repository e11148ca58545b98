/// <summary>
/// Tutorial progress: None, or Flip while a flip is awaited.
/// </summary>
public enum TutorialStep { None, Flip };
