/// <summary>
/// Contract for looking up a string value by its string key.
/// </summary>
public interface ParserInterface
{
    string GetString(string key);
}
