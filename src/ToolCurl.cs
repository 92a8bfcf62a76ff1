/// <summary>
///     The curl tool.
/// </summary>
public class ToolCurl : ToolCurlStraightenFrizz
{

}
