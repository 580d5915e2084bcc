using System.Collections;

/// <summary>
/// Undo Redo バッファ
/// バッファに追加したら最後の状態として、削除した場合は最初の状態とする。
/// 独自でバッファを持っているため条件によるメモリを圧迫する可能性がある。
/// </summary>
public class UndoRedoBuffer 
{
	protected ArrayList _buffer = new ArrayList();
	/// <summary>
	/// -1 means the buffer is empty. Otherwise _idx points at the current state.
	/// </summary>
	int _idx = -1;
	
	#region プロパティ
	/// <summary>
	/// Undo出来るかどうか
	/// </summary>
	public bool CanUndo
	{
		// Index 0 is the first state and has nothing before it, so undo is only possible above 0.
		get { return _Idx > 0; }
	}
	
	/// <summary>
	/// Redo出来るかどうか
	/// </summary>
	public bool CanRedo
	{
		get { return _Idx < _LastIndex; }
	}
	
	/// <summary>
	/// 最後に登録したデータから何操作可能か
	/// </summary>
	public int Count
	{
		get { return _buffer.Count; }	
	}
	
	/// <summary>
	/// バッファの最後のインデックス
	/// </summary>
	protected int _LastIndex
	{
		get { return Count-1; }	
	}
	
	protected int _Idx
	{
		get { return _idx; }
		set { _idx = value; }
	}
	#endregion
	
	#region public funcs
	/// <summary>
	/// Undo.
	/// </summary>
	public object Undo()
	{
		// Undo and Redo do not check bounds. Callers must check CanUndo or CanRedo first, or the
		// index goes out of range.
		_Idx--;
		return _buffer[_Idx];
	}
	
	/// <summary>
	/// Redo.
	/// </summary>
	public object Redo()
	{
		_Idx++;
		return _buffer[_Idx];
	}
	
	/// <summary>
	/// バッファとデータをクリアする。
	/// </summary>
	public void Clear()
	{
		_buffer.Clear();
		_Idx = -1;	
	}
	
	/// <summary>
	/// Addしたデータをバッファに組み込み、最後のデータとする。
	/// </summary>
	public void Add(object data)
	{
		// Adding after an undo removes every redo state past the current index. For example, with
		// 5 states and the index at 2, states 3 and 4 are dropped.
		while( _Idx < _LastIndex ){
			_buffer.RemoveAt(_Idx+1);
		}
		
		_buffer.Add(data);
		
		// After this step _Idx always equals _LastIndex.
		_Idx = _Idx + 1;
	}
	#endregion
}
