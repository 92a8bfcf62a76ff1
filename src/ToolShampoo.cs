/// <summary>
/// Shampoo tool with no members; all its behaviour comes from ToolEmpty.
/// </summary>
public class ToolShampoo : ToolEmpty
{
}
