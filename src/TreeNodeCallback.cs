/// <summary>
/// Declares a tree-node callback returning one of four TreeNodeCallbackConst codes, and a visitor
/// delegate given a node and its depth.
/// </summary>
public interface TreeNodeCallback
{
	int handleTreeNode(TreeNode node); /* must return a TreeNodeCallbackConst value */
}

public static class TreeNodeCallbackConst
{
	public const int CONTINUE = 0;
	public const int CONTINUE_SIBLING = 1;
	public const int CONTINUE_PARENT = 2;
	public const int BREAK = 3;
}

public delegate void TreeVisitor<T>(NTree<T> node, int depth);
