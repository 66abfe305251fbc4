/// <summary>
/// Signature for a parameterless void callback run when something ends.
/// </summary>
public delegate void OnEndCallback();
