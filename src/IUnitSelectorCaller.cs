/// <summary>
/// Contract for refreshing a caller with the unit chosen in a selector.
/// </summary>
public interface IUnitSelectorCaller
{
    void Refresh(Unit selected);
}
