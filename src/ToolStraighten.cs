/*
 * Declares a tool with no members of its own. Its behaviour comes from ToolCurlStraightenFrizz.
 */
using UnityEngine;

public class ToolStraighten : ToolCurlStraightenFrizz {}
