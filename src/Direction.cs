/// <summary>
/// Four compass directions; their implicit values run 0 to 3 in declared order.
/// </summary>
public enum Direction
{
    North,
    West,
    East,
    South
}
