/// <summary>
/// How a fired trigger's value is compared with an interest's threshold ("==", "<", ">").
/// </summary>
public enum Operator
{
    EQUAL,
    LESSTHAN,
    GREATER
}
