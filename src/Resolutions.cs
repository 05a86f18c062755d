/// <summary>
/// Four aspect ratios, ordered from widest (2.0) to narrowest (1.5).
/// </summary>
public enum Resolutions
{
    EIGHTEEN_BY_NINE,
    SIXTEEN_BY_NINE,
    SIXTEEN_BY_TEN,
    THREE_BY_TWO
}
