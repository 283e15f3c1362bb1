namespace Music.Staff.Model;

/// <summary>
/// 索引范围
/// </summary>
/// <param name="minIndex">最小索引</param>
/// <param name="maxIndex">最大索引</param>
internal class Indexes(int minIndex, int maxIndex)
{
    /// <summary>
    /// Holds a min and max index pair; the constructor does not check that MinIndex is at most
    /// MaxIndex.
    /// </summary>
    public int MinIndex
    {
        get; set;
    } = minIndex;

    public int MaxIndex
    {
        get; set;
    } = maxIndex;
}
