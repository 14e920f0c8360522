/// <summary>
/// Contract answering, as a plain boolean, whether a popup may be shown.
/// </summary>
public interface IPopupChecker
{
    bool CanShow();
}
