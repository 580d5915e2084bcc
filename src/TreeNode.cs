/*
 * A general tree in which each node holds one Element, a parent link and an ordered child list; a
 * node with no parent counts as the root. addChild sets the child's parent and stores the last
 * child's depth in its Element.Level. The sibling and top-level navigation methods throw Exception
 * when called on the root. walkTree visits nodes depth-first, parent before children, skipping the
 * root's own handler call, and the handler's return value decides whether a subtree is entered and
 * whether the walk stops.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class TreeNode
{

    private TreeNode parent;
    private List<TreeNode> children;
    private bool isChecked;
	private Element element;

	public TreeNode(Element data)
	{
		parent = null;
		element = data;        
		children = new List<TreeNode>();
	}
	
	/// <summary>
	/// Detaches this node and drops its element and children. The removed children keep their
	/// parent link to this node.
	/// </summary>
	public void clear()
    {
		parent = null;
		element = null;
		children.Clear();
	}

	public void setChecked(bool chk)
    {
		isChecked = chk;
	}

	public bool getChecked()
    {
		return isChecked;
	}

	public void addChild(TreeNode child)
    {
        
		// The parent is set before the duplicate check. Re-adding a child already in the list adds
		// no second entry but still sets the last child's Level. A node already under another
		// parent stays in that parent's list.
		child.parent = this;

        if (children.Contains(child) == false)
        {
            children.Add(child);
        }
        
        try
        { 
		    // Example: a child of the root gets Level 1. A null Element makes this throw, and the
		    // exception is logged.
		    getLastChild().getElement().Level = getLastChild().getLevel();
        }
        catch (Exception exc)
        {
            Debug.LogError(exc.Message);
        }
	}

	public void addChild(Element e)
    {
		addChild(new TreeNode(e));
	}

	public void removeChild(TreeNode child)
    {
		child.parent = null;
        children.Remove(child);
	}

	public int sizeOfChildren()
    {
		return children.Count;
	}

	public int indexOfChild(TreeNode child)
    {
		return children.IndexOf(child);

	}

	public bool isRoot()
    {
		if (parent == null)
        {
			return true;
		}
		return false;
	}

	/// <summary>
	/// True only for direct children of the root.
	/// </summary>
	public bool isTop()
    {
		if (isRoot())
        {
			throw new Exception("This is a Root!");
		}	

		if (parent.isRoot ())
        {
			return true;
		}
		return false;
	}
	
	public bool hasChild()
    {
		if (children.Count > 0)
        {
			return true;					
		}
		return false;
	}

	public bool hasPrev()
    {
		if (isRoot ())
        {
			return false;
		}

		if (parent.indexOfChild (this) > 0)
        {
			return true;
		}
		return false;
	}

	public bool hasNext()
    {
		if (isRoot ())
        {
			return false;
		}
		
		if (parent.indexOfChild (this)	< parent.sizeOfChildren () - 1)
        {
			return true;
		}
		return false;
	}

	/// <summary>
	/// Counts ancestors: the root is 0 and its children are 1.
	/// </summary>
	public int getLevel()
    {
		int cnt = 0;

		for (TreeNode p=parent; p != null; p=p.parent)
        {
			cnt++;
		}

		return cnt;
	}

	public TreeNode getRoot()
    {
        TreeNode node = this;

		while ( node.parent != null)
		{
			node = node.parent;
		}

		return node;
	}

	/// <summary>
	/// Climbs until the parent is the root and returns that top-level ancestor, or this node if it
	/// is already top-level.
	/// </summary>
	public TreeNode getTop()
    {
		if (isRoot ())
        {
			throw new Exception ("This is a Root!");
		}	

		TreeNode node = this;

		while (node.parent.parent!=null)
		{
			node = node.parent;
		}

		return node;
	}

	public TreeNode getChildAt(int location)
    {
		return children[location];		
	}

	public TreeNode getParent()
    {
		return parent;
	}

	public TreeNode getPrev()
    {
		if (isRoot ())
        {
			throw new Exception("This is a Root!");
		}

		if (hasPrev())
        {
			return parent.getChildAt (parent.indexOfChild (this) - 1);
		}

		return null;		
	}

	public TreeNode getNext()
    {
		if (isRoot ())
        {
			throw new Exception ("This is a Root!");
		}

		if (hasNext())
        {
			return parent.getChildAt(parent.indexOfChild( this) + 1);
		}
		
		return null;			
	}

	public TreeNode getFirstChild()
    {

		if (children.Count == 0)
        {
			throw new Exception("This node has no child!");
		}
	
		return children[0];				
	}

	public TreeNode getLastChild()
    {
		if (children.Count == 0)
        {
			throw new Exception("This node has no child!");
		}
		
		return children[children.Count - 1];	
	}

	public Element getElement()
    {
		return element;
	}

	public void setElement(Element e)
    {
		element = e;
	}

	public int walkTree(TreeNodeCallback callbackHandler)
    {
		int callbackValue = (int)E_Code.TCallback.CONTINUE_TRAVERSE;
		
		if (isRoot ())
        {
			callbackValue=(int)E_Code.TCallback.CONTINUE_TRAVERSE;
		}
		else
        {
			callbackValue = callbackHandler.handleTreeNode (this);
		}
		
		// Any value other than CONTINUE_TRAVERSE skips this node's children and is passed up to
		// the parent.
		if(callbackValue != (int)E_Code.TCallback.CONTINUE_TRAVERSE)
			return callbackValue;

        foreach (TreeNode p in children)
        {
            callbackValue = p.walkTree(callbackHandler);
            // The sibling loop stops only when the value is at least STOP_ITERATE. Smaller
            // non-continue values skip just that subtree and let the remaining siblings run.
            if (callbackValue >= (int)E_Code.TCallback.STOP_ITERATE)
            {
                return callbackValue;
            }
        }
		return callbackValue;
	}

	/// <summary>
	/// Calls the handler on each descendant but not on this node. A value of at least STOP_ITERATE
	/// stops at once, CONTINUE_TRAVERSE descends into that child, and any other value skips its
	/// subtree.
	/// </summary>
	public int walkChildren(TreeNodeCallback callbackHandler)
    {
		int callbackValue = (int)E_Code.TCallback.CONTINUE_TRAVERSE;

        foreach( TreeNode p in children )
        {
            callbackValue = callbackHandler.handleTreeNode(p);
            if (callbackValue >= (int)E_Code.TCallback.STOP_ITERATE)
            {
                return callbackValue;
            }

            if (callbackValue == (int)E_Code.TCallback.CONTINUE_TRAVERSE)
            {
                callbackValue = p.walkChildren(callbackHandler);
                // After a descent, only a value strictly above STOP_ITERATE ends the loop, unlike
                // the check on the handler's own result above.
                if (callbackValue > (int)E_Code.TCallback.STOP_ITERATE)
                {
                    return callbackValue;
                }
            }
        }
        return callbackValue;
	}

}
