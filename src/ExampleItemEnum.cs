/// <summary>
/// Columns of an example list row: the example's name and its file.
/// </summary>
public enum ExampleItemEnum
{
    Name,
    Asset,
    END
}
