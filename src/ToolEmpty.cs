/*
 * Defines a tool whose Action does nothing, so hair is never changed.
 */
using UnityEngine;

public class ToolEmpty : Tool
{
	public override void Action(ToolAction action)
	{
	}
}
