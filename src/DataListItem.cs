/*
 * Holds one row of attribute values: one constructor makes the given number of null slots, and the
 * other copies each slot's reference from another item.
 */
using UnityEngine;
using System.Collections;

public class DataListItem
{
	public ArrayList attributes;

	public DataListItem(int attributeCount)
	{
		attributes = new ArrayList();
		for (int i = 0; i < attributeCount; ++i)
			attributes.Add(null);
	}

	public DataListItem(DataListItem dataListItem)
	{
		attributes = new ArrayList();
		foreach (object attribute in dataListItem.attributes)
			attributes.Add(attribute);
	}
}
