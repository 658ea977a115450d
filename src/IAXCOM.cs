/// <summary>
/// Declares three parameterless callback signatures for change and generation notifications.
/// </summary>
public delegate void OnMyDisplayNameChanged();

public delegate void OnMyProfileChanged();

public delegate void OnUnikIDGenerated();
