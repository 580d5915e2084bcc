/*
 * Groups nested enums that name index positions used across the UI. Most start at 0 and end in a
 * Count member whose value equals the number of members before it.
 */
using System;

public static class Index
{
	#region MainTab
	public enum MainTab
	{
		Home,
		Programming,
		Monitor
	}
	#endregion

	#region SourceIndex
	public enum SourceIndex
	{
		Number = 0,

		Count
	}

	public enum SourceLine
	{
		Elements = 0,

		Count
	}

	/// <summary>
	/// Count is 2 here, one past ItemLabel at 1.
	/// </summary>
	public enum SourceItem
	{
		ItemIcon = 0,
		ItemLabel,

		Count
	}
	#endregion

	#region	ResultItem
	public enum ResultItem
	{
		LineNumber = 0,
		Source,
		ResultElement,

		Count
	}
	#endregion

	#region	OutlineTab
	/// <summary>
	/// None is -1, so Instruction starts at 0 and Error is 4.
	/// </summary>
	public enum OutlineTab
	{
		None = -1,
		Instruction,
		Variable,
		Function,
		Search,
		Error
	}
	#endregion

	#region	ExampleItem
	public enum ExampleItem
	{
		Name = 0,
		Data,

		Count
	}
	#endregion

	#region	VariableItem
	public enum VariableItem
	{
		Name = 0,

		Count
	}
	#endregion

	#region	FunctionItem
	public enum FunctionItem
	{
		Name = 0,

		Count
	}
	#endregion

	#region ErrorItem
	public enum ErrorItem
	{
		LineNumber = 0,
		Message,

		Count
	}
	#endregion

	#region	InstructionItem
	public enum InstructionItem
	{
		Name = 0,
		Command,

		Count
	}
	#endregion

	#region					PortItem

	public enum PortItem
	{
		PortType = 0,
		Name,

		Count
	}

	#endregion

	#region	CategoryItem
	/// <summary>
	/// Count is 3, after Image 0, Level 1 and Items 2.
	/// </summary>
	public enum CategoryItem
	{
		Image = 0,
		Level,
		Items,
		Count
	}
	#endregion

	#region	RecentItem
	public enum RecentItem
	{
		Name = 0,

		Count
	}
	#endregion



	#region					SelectionItem

	public enum SelectionItem
	{
		Content = 0,

		Count
	}

	#endregion

	#region					MonitorItem
	public enum MonitorItem
	{
		Content = 0,

		Count
	}
	#endregion

	#region					PopupItem
	public enum PopupItem
	{
		Content = 0,

		Count
	}
	#endregion


}
