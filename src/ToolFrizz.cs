/// <summary>
/// Reuses ToolCurlStraightenFrizz behaviour unchanged under its own type.
/// </summary>
public class ToolFrizz : ToolCurlStraightenFrizz
{
}
