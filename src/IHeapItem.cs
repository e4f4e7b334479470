/// <summary>
/// Heap elements that compare with each other and store their own heap position.
/// </summary>
public interface IHeapItem<T> : System.IComparable<T>
{
    int HeapIndex { get; set; }
}
