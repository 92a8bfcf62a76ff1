/*
 * Brush tool with no behaviour of its own beyond ToolBrush.
 */
using UnityEngine;

public class ToolBeardBrush : ToolBrush
{

}
