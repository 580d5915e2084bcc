/*
 * After a resolution change, asks the required table to lay out its children again.
 */
using UnityEngine;

[RequireComponent(typeof(UITable))]
public class OnChangeResolutionTableReposite : OnChangeResolutionBase
{
	protected override void _Reposition()
	{
		GetComponent<UITable>().Reposition();
	}
}
