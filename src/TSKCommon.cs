/*
 * Holds the program being edited as static state: srcList, the ordered Element lines, and srcTree,
 * built from them. It also provides name and number checks that serve as per-character input
 * filters. makeSrcTree(TextReader) reads lines, keeps those starting with "-" or "o", numbers them
 * from 1 and builds the tree. The list queries walk srcTree with callback classes that fill shared
 * static arrays, then sort them. After srcList is edited, UpdateLineNumber renumbers it and can
 * rebuild srcTree.
 */
using UnityEngine;
using System;
using System.IO;
using System.Collections.Generic;

public class TSKCommon 
{


    public const float DocVersion = 3.0f;
    /// <summary>
    /// Upper bound on program lines; nothing here enforces it.
    /// </summary>
    public const int MaxLineCount = 1200;    
 
    /// <summary>
    /// Starts at DocVersion and is a separate field, so changing it leaves DocVersion as is.
    /// </summary>
    public static float version = DocVersion;

    /// <summary>
    /// HWProperty uses this as the key for the current controller's documents. It stays empty until
    /// code assigns it.
    /// </summary>
    public static string platform = string.Empty;
 
    /// <summary>
    /// In HWProperty, "1.0" selects the 1.0 tables and any other value selects the 2.0 tables.
    /// </summary>
    public static string cm_version = "1.0";

    public static float textSize = 14;


	/// <summary>
	/// Replaced by each rebuild. Its root has no parent, so walkTree never calls a handler for it.
	/// </summary>
	public static TreeNode srcTree = new TreeNode(new Element());
    public static List<Element> srcList = new List<Element>();
    /// <summary>
    /// Accumulator filled by SrcTreeToString during srcTreeToString.
    /// </summary>
    private static string srcString = String.Empty;

    /// <summary>
    /// Reused across calls; each getter clears its array before walking, so results do not carry
    /// over between calls.
    /// </summary>
    private static List<string> funcArray = new List<string>();
    private static List<string> labelArray = new List<string>();
    private static List<string> varArray = new List<string>();

    /// <summary>
    /// long.Parse with the default style accepts a leading sign and surrounding spaces. "-12" and "
    /// 5" are true, "12a" is false, and a value outside the long range is false because
    /// OverflowException is caught. A null str throws NullReferenceException at Length, before the
    /// try.
    /// </summary>
    public static bool isNumber(string str)
    {
		if (str.Length == 0) 
		{
			return false;
		}

		try
        {
			long.Parse(str);
			return true;

		} catch (Exception)
        {
			return false;
		}
	}

    /// <summary>
    /// A name is non-empty, contains none of the listed symbols or a space, and does not start with
    /// a digit. "a1" and "_x" pass, while "1a", "a b" and "a.b" fail. Letters outside ASCII are not
    /// rejected.
    /// </summary>
    public static bool checkName(string str)
    {
		char[] forbidden = new char[]{'`','~','!','@','#','$','%','^','&','*','(',')','-','+','=','{','}','[',']',':',';','\'','"','<','>',',','.','?','/','|','\\'};
		char[] digits = new char[]{'0','1','2','3','4','5','6','7','8','9'};

		if (str.Length == 0)
        {
			return false;
		}

		for (int i=0; i<forbidden.Length; i++)
        {
			if (str.IndexOf (forbidden[i]) >= 0)
            {
				return false;
			}
		}

		for (int i=0; i<digits.Length; i++)
        {
			if (str[0] == digits[i])
            {
				return false;
			}
		}
		
		if (str.IndexOf (' ') >= 0)
        {
			return false;
		}

		return true;
	}

    /// <summary>
    /// Each validator tests text with the typed character appended and returns that character to
    /// accept it or '\0' to reject it. Example: text "1" with input 'a' gives "1a", which fails
    /// checkName because of the leading digit.
    /// </summary>
    public static char CheckNameValidator(string text, char input)
    {
		if (checkName (text + input))
        {
			return input;
		}
		
		return '\0';
	}
	
	public static char CheckNumberValidator(string text, char input)
    {
		if (TSKCommon.isNumber (text + input))
        {
			return input;
		}
		
		return '\0';
	}

    /// <summary>
    /// Accepts either form: "12" plus '3' passes as a number, and "ab" plus '1' passes as a name.
    /// </summary>
    public static char CheckNameORNumberValidator(string text, char input)
    {
        string input_string = text + input;
        if (TSKCommon.isNumber(input_string) || TSKCommon.checkName(input_string))
        {
            return input;
        }

        return '\0';
    }

    /// <summary>
    /// Adds each Element as a direct child of a new root, so the tree is flat and addChild sets
    /// each Level to 1. An exception is logged and the partly built tree is returned. getRoot
    /// returns the new root itself because it has no parent.
    /// </summary>
    public static TreeNode makeSrcTree(List<Element> list)
    {
		TreeNode root = new TreeNode(new Element());

        try
        {
            for (int i = 0; i < list.Count; i++)
            {

                Element item = list[i];

                root.addChild(item);
           }

        }catch(System.Exception exc){
            Debug.LogError(exc.Message);
        }

		return root.getRoot ();
    }

    public static TreeNode makeSrcTree(TextReader reader)
    {
        // With no reader, both the tree and the list are emptied. The same srcTree object is
        // returned, cleared, with a null element.
        if (reader == null)
        {
            TSKCommon.srcTree.clear();
            TSKCommon.srcList.Clear();
            return TSKCommon.srcTree;
        }

		TSKCommon.srcTree.clear();

		try {

            TSKCommon.srcList.Clear();
            string txt = null;
            int lineNumber = 1;
            while ((txt = reader.ReadLine()) != null)
            {
                if (txt.StartsWith("-") == false
                    && txt.StartsWith("o") == false
                    && txt.StartsWith("x") == false
                    || txt.StartsWith("x"))
                {
                    continue;
                }

                Element item = new Element(lineNumber, txt);
                TSKCommon.srcList.Add(item);
                lineNumber = lineNumber + 1;
			}

            // If an IOException occurs before this point, srcTree stays cleared while srcList
            // holds the lines read so far.
            TSKCommon.srcTree = TSKCommon.makeSrcTree(TSKCommon.srcList);

            
        }
        catch (IOException exc)
        {
			Debug.LogError (exc.Message);
		}
		
		return TSKCommon.srcTree;
	}

    /// <summary>
    /// Concatenates node.ToString() over all nodes below the root, parents before children in child
    /// order.
    /// </summary>
    public static string srcTreeToString()
    {
        TSKCommon.srcString = string.Empty;
        TSKCommon.srcTree.walkTree(new SrcTreeToString());
        return TSKCommon.srcString;
    }

    private class SrcTreeToString : TreeNodeCallback
    {
        public int handleTreeNode(TreeNode node)
        {
            // srcTreeToString empties srcString first, so each call gives only the current tree.
            TSKCommon.srcString += node.ToString();
            return (int)E_Code.TCallback.CONTINUE_TRAVERSE;
        }
    }

    /// <summary>
    /// Each list getter clears its array, walks srcTree, then sorts the array with the default
    /// string comparer before copying it out.
    /// </summary>
    public static string[] getFunctionList()
    {
        funcArray.Clear();
        TSKCommon.srcTree.walkTree(new GetFunctionList());

        funcArray.Sort();

        return funcArray.ToArray();
    }

    private class GetFunctionList : TreeNodeCallback
    {
        public int handleTreeNode(TreeNode node)
        {

            if(node.getElement().lineState != TSKCommand.LINESTATE.ENABLE)
            {
                return (int)E_Code.TCallback.CONTINUE_TRAVERSE;
            }                     

            return (int)E_Code.TCallback.CONTINUE_TRAVERSE;
        }
    }

    public static string[] getLabelList()
    {
        labelArray.Clear();
        TSKCommon.srcTree.walkTree(new GetLabelList());

        labelArray.Sort();

        return labelArray.ToArray();
    }

    private class GetLabelList : TreeNodeCallback
    {
        public int handleTreeNode(TreeNode node)
        {

            if (node.getElement().lineState != TSKCommand.LINESTATE.ENABLE)
            {
                return (int)E_Code.TCallback.CONTINUE_TRAVERSE;
            }


            return (int)E_Code.TCallback.CONTINUE_TRAVERSE;
        }
    }

    public static string[] getVarList()
    {
        varArray.Clear();
        TSKCommon.srcTree.walkTree(new GetVarList());

        varArray.Sort();

        return varArray.ToArray();
    }

    private class GetVarList : TreeNodeCallback
    {
        public int handleTreeNode(TreeNode node)
        {
            // Lines that are not ENABLE are passed over, but their children are still visited.
            if (node.getElement().lineState != TSKCommand.LINESTATE.ENABLE)
            {
                return (int)E_Code.TCallback.CONTINUE_TRAVERSE;
            }           

            if (node.getElement().paramList.Count > 0)
            {
                for (int i = 0; i < node.getElement().paramList.Count; i++)
                {
                    // Parameters are ':'-separated. "param_src:var:speed" adds "speed",
                    // "param_var:cnt" adds "cnt", and for "param_src:custom:..." fields 3 and 4
                    // are checked. Each name is added once and only if checkName accepts it. An
                    // entry with fewer fields than the index read throws IndexOutOfRangeException.
                    string[] splits = node.getElement().paramList[i].Split(new char[] { ':' });
                    if (splits[0].Equals(TSK.KEYWORD.PARAM_SRC) || splits[0].Equals(TSK.KEYWORD.PARAM_DEST))
                    {
                        if(splits[1].Equals(TSK.KEYWORD.CUSTOM))
                        {
                            if(TSKCommon.checkName(splits[3]) && !TSKCommon.varArray.Contains(splits[3]))
                            {
                                TSKCommon.varArray.Add(splits[3]);
                            }
                            if(TSKCommon.checkName(splits[4]) && !TSKCommon.varArray.Contains(splits[4]))
                            {
                                TSKCommon.varArray.Add(splits[4]);
                            }
                        }
                        else if (splits[1].Equals(TSK.KEYWORD.VAR) && TSKCommon.checkName(splits[2]) && !TSKCommon.varArray.Contains(splits[2]))
                        {
                            TSKCommon.varArray.Add(splits[2]);
                        }
                    }
                    else if (splits[0].Equals(TSK.KEYWORD.PARAM_VAR) && TSKCommon.checkName(splits[1]) && !TSKCommon.varArray.Contains(splits[1]))
                    {
                        TSKCommon.varArray.Add(splits[1]);
                    }
                }
            }

            return (int)E_Code.TCallback.CONTINUE_TRAVERSE;
        }
    }

    /// <summary>
    /// Numbers srcList from 1 in list order. The tree nodes hold the same Element objects, so they
    /// see the new numbers without a rebuild. Pass true when lines were added, removed or moved, so
    /// the tree matches the list order.
    /// </summary>
    public static void UpdateLineNumber(bool remakeTree)
    {
        for (int i = 0; i < TSKCommon.srcList.Count; i++)
        {
            TSKCommon.srcList[i].lineNumber = i + 1;
        }

        if (remakeTree == true)
        {
            TSKCommon.srcTree = makeSrcTree(TSKCommon.srcList);
        }

    }

}
