/// <summary>
/// Parameterless callback type with no return value, same shape as ActionAfterFailed.
/// </summary>
public delegate void ActionAfterSuccessConvertData();
