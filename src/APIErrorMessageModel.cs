/// <summary>
/// A failure result; controllers report it only when both fields are non-null.
/// </summary>
public class APIErrorMessageModel
{
    public string status;
    public string message;
}
