/// <summary>
/// Task phase values: Pre is zero and the default, Post one, Idle two.
/// </summary>
public enum PreOrPostTask
{
    Pre,
    Post,
    Idle
}
