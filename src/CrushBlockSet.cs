using System.Collections.Generic;

/// <summary>
/// The blocks one touch crushes. A set that also remembers the order blocks joined it, so [0] is
/// the block that started the group.
/// </summary>
public class CrushBlockSet<T> : HashSet<T>
{
    private readonly List<T> order = new List<T>();

    public new bool Add(T item)
    {
        if (!base.Add(item))
            return false;
        order.Add(item);
        return true;
    }

    public new bool Remove(T item)
    {
        if (!base.Remove(item))
            return false;
        order.Remove(item);
        return true;
    }

    public T this[int index]
    {
        get { return order[index]; }
    }
}
