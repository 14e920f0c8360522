/// <summary>
/// An abstract effect whose subclasses define, through Stack, how another instance merges into this
/// one.
/// </summary>
public abstract class StackableEffect : Effect {

    public readonly bool Stackable = true;

    public abstract void Stack(UnitControl unitControl, StackableEffect stackEffect);

}
