/*
 * A binary heap for Pathfinding's open set. Items keep their own HeapIndex, so Contains and
 * UpdateItem need no search; the item that compares highest is always first.
 */
public class Heap<T> where T : IHeapItem<T>
{
    T[] items;
    int currentItemCount;

    public Heap(int maxHeapSize)
    {
        items = new T[maxHeapSize];
    }

    public void Add(T item)
    {
        item.HeapIndex = currentItemCount;
        items[currentItemCount] = item;
        SortUp(item);
        currentItemCount++;
    }

    public T RemoveFirst()
    {
        T firstItem = items[0];
        currentItemCount--;
        items[0] = items[currentItemCount];
        items[0].HeapIndex = 0;
        SortDown(items[0]);
        return firstItem;
    }

    // Called after an item's priority rises, which is the only way a search changes it.
    public void UpdateItem(T item)
    {
        SortUp(item);
    }

    public int Count => currentItemCount;

    public bool Contains(T item)
    {
        return item.HeapIndex < currentItemCount && Equals(items[item.HeapIndex], item);
    }

    void SortDown(T item)
    {
        while (true)
        {
            int childIndexLeft = item.HeapIndex * 2 + 1;
            int childIndexRight = item.HeapIndex * 2 + 2;
            if (childIndexLeft >= currentItemCount)
            {
                return;
            }

            int swapIndex = childIndexLeft;
            if (childIndexRight < currentItemCount && items[childIndexLeft].CompareTo(items[childIndexRight]) < 0)
            {
                swapIndex = childIndexRight;
            }

            if (item.CompareTo(items[swapIndex]) >= 0)
            {
                return;
            }
            Swap(item, items[swapIndex]);
        }
    }

    void SortUp(T item)
    {
        while (item.HeapIndex > 0)
        {
            T parentItem = items[(item.HeapIndex - 1) / 2];
            if (item.CompareTo(parentItem) <= 0)
            {
                return;
            }
            Swap(item, parentItem);
        }
    }

    void Swap(T itemA, T itemB)
    {
        items[itemA.HeapIndex] = itemB;
        items[itemB.HeapIndex] = itemA;
        int itemAIndex = itemA.HeapIndex;
        itemA.HeapIndex = itemB.HeapIndex;
        itemB.HeapIndex = itemAIndex;
    }
}
