/// <summary>
/// Return codes of the tree walks, the same values as TreeNodeCallbackConst.
/// </summary>
public static class E_Code
{
    public enum TCallback
    {
        CONTINUE_TRAVERSE = TreeNodeCallbackConst.CONTINUE,
        STOP_ITERATE = TreeNodeCallbackConst.BREAK,
    }
}
