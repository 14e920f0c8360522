// Stand-in for Unity's SortingGroup: sorting values only.
namespace UnityEngine.Rendering
{
    public class SortingGroup : Behaviour
    {
        public int sortingOrder;
    }
}
