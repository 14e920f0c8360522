/// <summary>
/// Contract for whatever claims a mission, given that Mission as its only input.
/// </summary>
public interface IMissionClaimer
{
    void Claim(Mission mission);
}
