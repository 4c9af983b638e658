/// <summary>
/// Pairs an integer code with a message, defaulting to zero and an empty string.
/// </summary>
public class AuthResult
{
    public AuthResult()
    {
        Code = 0;
        Message = "";
    }

    public AuthResult(int code,string message)
    {
        Code = code;
        Message = message;
    }

    public int Code { get; set; }
    public string Message{ get; set; }
}
