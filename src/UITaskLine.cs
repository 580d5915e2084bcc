/*
 * List item that renders one line of task blocks. SetData stores the line's TaskElement list as
 * attribute 0 and builds one column per element, with null placeholders for blank elements so that
 * column indices match element indices. Later changes to attribute 0 only set a flag, and the
 * rebuild happens in the next OnLateUpdate. Each rebuild returns the old blocks to the task
 * source's pool or destroys them, rebuilds the columns and widens the source's MaxItemWidth when
 * the line reaches further.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Text;

public class UITaskLine : UIListItem3
{
    public Transform root;
    
    

    public List<UITaskElement> items; 
    bool _updateElementUI;
    
    [SerializeField]
    List<TaskElement> _elements;

    // UIBlock들은 화면 밖으로 밀려났거나 사용하지 않는 행의 경우 삭제되지 않고
    // 재 활용하기 위해 pool로 반납한다.
    
    /// <summary>
    /// 해당 Line의 첫번째 element를 돌려준다(등록된 element의 column Index 번호)
    /// </summary>
    public int FirstBlock
    {
        get
        {
            // Returns the columnIndex of the first non-null block, or -1 for an empty line or one
            // that holds only placeholders.
            for (int i = 0; i < items.Count; i++)
            {
                if (items[i] != null)
                    return items[i].columnIndex;
            }
            return -1;
        }
    }

    /// <summary>
    /// for editor
    /// </summary>
    public static UITaskLine Focused { get; private set; }

    public bool AlreadyUpdated
    {
        get
        {
            return _updateElementUI;
        }
    }

    protected override void OnLateUpdate()
    {
        base.OnLateUpdate();

        if (_updateElementUI)
            ForceUpdateUI();
    }
    /// <summary>
    /// 강제적으로 elements를 update할 때 사용한다.(강제적이기 때문에 match만들어주기 위해 _updateElementUI를 false 로 두고 시작)
    /// </summary>
    public void ForceUpdateUI()
    {
        // The flag is cleared before rebuilding, and the loop runs once, for attribute 0.
        _updateElementUI = false;
        for (int attributeIndex = 0; attributeIndex < 1/* element Index */; attributeIndex++)
            _UpdateUI(attributeIndex);
    }
    /// <summary>
    /// < data, attributes > 0. 요소를 설정하고 생신하기 
    /// </summary>
    /// <param name="data"></param>
    public override void SetData(DataListItem data)
    {
        base.SetData(data);

        // The element list is read from attribute 0 and the columns are rebuilt immediately rather
        // than deferred.
        _elements = data.attributes[0] as List<TaskElement>;

        if (data.attributes.Count >= 0/* element index */)
            _UpdateUI(0);
    }
    /// <summary>
    /// < attributeIndex, attributeData > 설정하고 갱신함, 갱신 frame으로 체크
    /// </summary>
    /// <param name="attributeIndex"></param>
    /// <param name="attributeData"></param>
    public override void SetData(int attributeIndex, object attributeData)
    {
        itemsRootControl.IsUpdateFrame = true;

        _data.attributes[attributeIndex] = attributeData;

        if (attributeIndex == 0 /* element index */)
        {
            _elements = _data.attributes[0] as List<TaskElement>;
            // Only the flag is set here, so several changes in one frame lead to a single rebuild
            // in OnLateUpdate.
            _updateElementUI = true;
        }
        else
        {
            base.SetData(attributeIndex, attributeData);
        }
    }

    protected override void _UpdateUI(int attributeIndex)
    {
        // attributeIndex == 0 is element List
        if (attributeIndex == 0 /* element index */)
        {
            ClearColumns();

            List<TaskElement> elements = _data.attributes[attributeIndex] as List<TaskElement>;
            // disable error color setting
            for (int i = 0; i < elements.Count; i++)
			{
				if(elements[i]==null)continue;
                // If any non-null element has the Disable text colour, every element's text and
                // icon colours are set to Disable, including both colours of dual elements. The
                // scan stops after the first such element.
                if (elements[i].textColor == TSK.COLOR.Disable)
                {
                    for (int j = 0; j < elements.Count; j++)
                    {
                        elements[j].iconColor = TSK.COLOR.Disable;
                        elements[j].textColor = TSK.COLOR.Disable;

                        if (elements[j] is TaskDualElement)
                        {
                            ((TaskDualElement)elements[j]).iconColor2 = TSK.COLOR.Disable;
                            ((TaskDualElement)elements[j]).textColor2 = TSK.COLOR.Disable;
                        }
                    }
                    break;
                }
            }

            for (int i = 0; i < elements.Count; i++)
            {
                AddColumn(i, elements[i]);
            }

            if (items.Count > 0 && items[items.Count - 1] != null)
            {
                // Takes the last block's right edge plus a 50-unit margin; for example, centre 200
                // and width 60 give 280. MaxItemWidth only ever grows here.
                float newMax = items[items.Count-1].background.cachedTransform.localScale.x * 0.5f + items[items.Count - 1].CachedTransform.localPosition.x + 50;
                if (newMax > TaskEditor.Source.MaxItemWidth)
                    TaskEditor.Source.MaxItemWidth = newMax;
            }
        }
        else
        {
            base._UpdateUI(attributeIndex);
        }
    }

    public void ClearColumns()
    {
        // end is captured before the loop because each removal shortens items; blocks are always
        // taken from the end.
        for (int i = 0, end = items.Count; i < end; i++)
            _RemoveColumn();
    }
    public void AddColumn(int columnIndex, TaskElement elem)
    {
        // Elements with no icon and no text get a null slot instead of a block, which keeps items
        // aligned with element indices.
        UITaskElement taskElement = elem.icon == null && string.IsNullOrEmpty(elem.text) ?
                                            null : TaskEditor.Source.CreateOrDequeueTaskElement(this, columnIndex, elem);
        
        items.Add(taskElement);

        // Parent Line 표시(시작과 끝일때
        if (taskElement != null)
        {
            // Pick state is applied on every add in one direction or the other, so the block
            // always ends up either highlighted or normal.
            if (elem.pickedParent)
                taskElement.OnPickParentLine();
            else
                taskElement.OnDepickParentLine();
        }
    }

    private void _RemoveColumn()
    {
        UITaskElement block = items[items.Count - 1];
        items.RemoveAt(items.Count - 1);

        if (block == null)
            return;

        // pool root가 있을 때, 다른 element들도 마찬가지.
        if (SingletonBase<GUIMainBase>.Instance.poolRoot != null)
        {
            TaskEditor.Source.EnqueueTaskElement(block);
        }
        else
        {
            Object.DestroyImmediate(block.gameObject);
        }
    }
    public float CalculateColumnPosition(int column)
    {
        if (column > 0)
        {
            // Returns the previous block's right edge. When the previous slot is null it falls
            // back to 28 per column, so column 3 gives 84; column 0 is always at 0.
            UITaskElement columnElem = items[column-1];
            if (columnElem != null)
            {
                return columnElem.transform.localPosition.x + columnElem.background.transform.localScale.x * 0.5f;
            }
            
            return column * 28f;
        }
        return 0;
    }
    public void RepositeColumns()
    {
        // Only x moves, to the source's ColumnRootPosition; y and z are kept.
        Vector3 col0Position = root.localPosition;
        root.localPosition = new Vector3(TaskEditor.Source.ColumnRootPosition, col0Position.y, col0Position.z);
    }

    public override string ToString()
    {
        StringBuilder sb = new StringBuilder();
            
        // Blank elements become a tab, and the others become their text with leading spaces
        // trimmed plus one space. For example, ["move", null, " 10"] gives "move \t10 ".
        for (int i = 0; i < _elements.Count; i++)
        {
            string text = _elements[i].UIText;

            if (string.IsNullOrEmpty(text))
            {
                sb.Append("\t");
            }
            else
            {
                sb.Append(string.Format("{0} ", text.TrimStart(' ')));
            }
        }

        return sb.ToString();
    }

    public string getEtc(int index)
    {
        // Returns null when the list is null or empty; otherwise the index must be within range.
        if (null != _elements)
        {
            if (_elements.Count > 0)
            {
                return _elements[index].etc;
            }
        }

        return null;
    }
}
