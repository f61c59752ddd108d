/// <summary>
/// Union states with explicit values; NONE is 0, the default value.
/// </summary>
public enum UnionStatus {
    NONE = 0,
    UNION = 1,
    BREAKING = 2,
    OFFER = 3
}
