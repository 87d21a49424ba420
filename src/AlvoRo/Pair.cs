/*
 * Two values of any types, both settable after construction.
 */
namespace AlvoRo
{
    public class Pair<T1, T2>
    {
        public T1 X { get; set; }
        public T2 Y { get; set; }

        public Pair(T1 x, T2 y)
        {
            X = x;
            Y = y;
        }
    }
}
