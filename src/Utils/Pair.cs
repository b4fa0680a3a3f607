/*
 * Mutable two-value holder; both public fields can be reassigned after construction.
 */
namespace Tordalor.Utils
{
    public class Pair<TYPE_FIRST, TYPE_SECOND>
    {
        public TYPE_FIRST first;
        public TYPE_SECOND second;

        public Pair(TYPE_FIRST parFirst, TYPE_SECOND parSecond)
        {
            first = parFirst;
            second = parSecond;
        }
    }
}
