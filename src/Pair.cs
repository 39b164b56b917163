using System;

/// <summary>
/// Two values sent together as one message, for example a life count and whether it was lost.
/// </summary>
[Serializable]
public class Pair<T1, T2>
{
    public T1 first;
    public T2 second;

    public Pair(T1 first, T2 second)
    {
        this.first = first;
        this.second = second;
    }
}
