/*
 * Owns the array of tools, tracks one selected tool and forwards ticks and touches to it. Setup
 * initialises each tool with the current character. If nothing is selected yet, it selects the
 * ToolType.None entry, then registers OnTouch at tool priority. Tools that must keep updating
 * while unselected join a pending list through RequestPendingUpdates and leave it through
 * FinishPendingUpdates.
 */
#pragma warning disable 0414
using UnityEngine;
using System;
using System.Collections.Generic;

[System.Serializable]
public class ToolManager : SubComponent
{
	public Tool[] tools;
	
	public Tool selectedTool { get; private set; }
	public ToolType selectedToolType { get { return selectedTool.type; } }
	
	List<Tool> _toolWithPendingUpdates;
	
	public override void Setup() {
		Character character = Game.Instance.characterManager.characterInstance;
		for (int i = 0; i < tools.Length; i++)
		{
			tools[i].Setup(character);
		}
		_toolWithPendingUpdates = new List<Tool>(tools.Length);

		if (selectedTool == null)
		{
			selectedTool = ToolTypeToTool(ToolType.None);
		}

		SimplyTouch.Instance.AddTouchDelegate(OnTouch, STTouchPriority.tool);
	}

	public void Unsetup() {
		int toolCount = tools.Length;
		for (int i = 0; i < toolCount; i++)
		{
			tools[i].Unsetup();
		}
	}

	public override void Tick() {

		if (selectedTool != null)
		{
			selectedTool.Tick();
		}

		// Skips the selected tool, so a tool that is both selected and pending ticks only once per
		// frame.
		for (int i = 0; i < _toolWithPendingUpdates.Count; i++)
		{
			Tool tool = _toolWithPendingUpdates[i];
			if (selectedTool != tool)
			{
				tool.Tick();
			}
		}
	}

    public void RequestPendingUpdates(Tool tool) {
		if (!_toolWithPendingUpdates.Contains(tool))
		{
			_toolWithPendingUpdates.Add(tool);
		}
	}

	public void FinishPendingUpdates(Tool tool) {
		_toolWithPendingUpdates.Remove(tool);
	}
	
	public bool HasTool() {
		return selectedTool != null;
	}
	
	public void OnTouch(List<STTouch> touches) {

		if (selectedTool != null)
		{
			// Touches are passed on with Time.smoothDeltaTime rather than the raw frame time.
			selectedTool.OnTouch(touches, Time.smoothDeltaTime);
		}
	}

	public void PassTouchFromStation(STTouch touch) {

		if (selectedTool != null)
		{
			selectedTool.OnTouchPassedFromStation(touch, Time.smoothDeltaTime);
		}
	}

	public void SelectTool(ToolType toolType) {
		Tool newTool = ToolTypeToTool(toolType);
		// The old tool is deselected only when the new type exists and differs. Choosing the same
		// type again calls Select again without Deselect. A type with no tool clears the selection
		// without deselecting.
		if (selectedTool != null && newTool != null && newTool.type != selectedTool.type)
		{
			DeselectTool(selectedTool);
		}

		selectedTool = newTool;
		
		if (selectedTool != null)
		{
			selectedTool.Select();
		}
	}
	
	public void ReleaseTool(ToolType toolType) {
		if (selectedTool != null)
		{
			selectedTool.Release();
		}
	}

	public bool HasTouch() {
		return selectedTool == null ? false : selectedTool.HasTouch();
	}

	public STTouch FirstTouch() {
		if (!HasTouch() || !HasTool()) return null;
		return selectedTool.GetTouch(0);
	}
	
	void DeselectTool(Tool tool) {
		
		if (tool != null)
		{
			tool.Deselect();
		}
	}
	
	/// <summary>
	/// A linear search that returns the first tool of that type, or null when none matches.
	/// </summary>
	public Tool ToolTypeToTool(ToolType toolType) {

		for (int i = 0; i < tools.Length; i++)
		{
			Tool tool = tools[i];
			if (tool.type == toolType)
			{
				return tool;
			}
		}
		return null;
	}

	public List<ToolType> GetUnimplementedToolTypes() {
		List<ToolType> result = new List<ToolType>();
		for (int i = 0; i < tools.Length; i++)
		{
			if (tools[i] is ToolEmpty)
			{
				result.Add(tools[i].type);
			}
		}
		return result;
	}
}
