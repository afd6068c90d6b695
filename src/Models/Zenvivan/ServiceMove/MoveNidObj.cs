/*
 * Generic wrapper holding one value in Item1, set by the constructor.
 */
namespace SollaRia.Models.Zenvivan.ServiceMove
{
    public class MoveNidObj<T>
    {
        public T Item1 { get; set; }

        public MoveNidObj(T item1)
        {
            Item1 = item1;
        }
    }
}
