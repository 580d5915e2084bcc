/*
 * Keeps an ordered list of distinct items whose front entry is the current one; every insert first
 * removes an equal entry, so nothing appears twice. Next and Prev rotate the list one step in
 * opposite directions, and GetData exposes the live list.
 */
using System;
using System.Collections.Generic;

/// <summary>
/// 重複しないStack
/// </summary>
public class DontOverlapStack<T>
	where T : class
{
	List<T> data = new List<T>();
	
	public DontOverlapStack(){}
	
	/// <summary>
	/// メニューで使うためのデータ領域
	/// </summary>
	public T Current
	{
		get
		{
			if(data.Count == 0)
			{
				return null;
			}
			return data[0];
		}
		set
		{
			if( data.Contains(value))
			{
				data.Remove(value);
			}
			data.Insert(0, value);
		}
	}
	
	public bool Next()
	{
		if( data.Count > 1 )
		{
			// Example: [A, B, C] becomes [B, C, A]; with zero or one item nothing moves and false
			// is returned.
			T item = data[0];
			data.Remove(item);
			data.Add(item);
			return true;
		}
		return false;
	}
	
	public bool Prev()
	{
		if( data.Count > 1 )
		{
			// Example: [A, B, C] becomes [C, A, B].
			T item = data[data.Count - 1];
			data.Remove(item);
			data.Insert(0, item);
			return true;
		}
		return false;
	}
	
	/// <summary>
	/// 現在のItemを削除する
	/// </summary>
	public bool RemoveCurrent()
	{
		return data.Remove(this.Current);
	}
	
	/// <summary>
	/// 指定されたItemを先頭に移動する。見つからない時は新しく最初に追加する
	/// </summary>
	public void MoveFirst(T target)
	{
		if(data.Contains(target))
		{
			data.Remove(target);
		}
		data.Insert( 0 , target);
	}
	/// <summary>
	/// 指定されたItemを最後に移動する。見つからない時は最後に追加する
	/// </summary>
	public void MoveLast(T target)
	{
		if(data.Contains(target))
		{
			data.Remove(target);
		}
		data.Add(target);
	}
	
	/// <summary>
	/// 指定されたItemを最後に移動する。見つからない時は追加する
	/// </summary>
	public void AddLast(T target)
	{
		if(data.Contains(target))
		{
			data.Remove(target);
		}
		data.Add(target);
	}
	
	/// <summary>
	/// UndoRedoのために、List<T>を返す
	/// </summary>
	public List<T> GetData()
	{
		// Callers' edits to this list change the stack directly.
		return data;
	}
}
