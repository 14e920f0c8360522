// Stand-in for the DataModel package: EffectUpdater.cs imports the namespace, which must hold a type to exist.
namespace DataModel
{
    internal static class Placeholder { }
}
