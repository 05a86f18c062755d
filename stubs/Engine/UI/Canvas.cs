// Stand-in for Unity's UnityEngine.Canvas: the sorting settings the scripts set (nothing is drawn).
namespace UnityEngine
{
    public sealed class Canvas : Behaviour
    {
        public bool overrideSorting;
        public int sortingOrder;
    }
}
