/*
 * Loads configuration from disk into static tables: a controller list from list.ini, control items
 * from a controlitem XML file, one control table per listed controller, and one table per XML file
 * in the DynamixelPath folders. Each set is split into "1.0" and "2.0" variants. File names get
 * the current language code inserted, with a fallback to "en" and then to no code. initialize must
 * run before the lookup methods, which index the document dictionaries by TSKCommon.platform or a
 * caller's key. The single-node lookups run an attribute XPath and cache the result per version
 * until the next initialize.
 */
using UnityEngine;
using System.Collections.Generic;
using System;
using System.IO;
using System.Xml;

public class HWProperty
{
    /// <summary>
    /// One list.ini line. name is the second field and the key for that controller's control table;
    /// product is the third field.
    /// </summary>
    public class ControllerListItem
    {
        public string name;
        public string product;
    }

    /// <summary>
    /// Filled by initialize from list.ini. Entries whose first field is exactly "1.0" go to
    /// cm_1_0_list, and every other version value goes to cm_2_0_list.
    /// </summary>
    public static List<ControllerListItem> cm_1_0_list = new List<ControllerListItem>();
    public static List<ControllerListItem> cm_2_0_list = new List<ControllerListItem>();
    /// <summary>
    /// The five attribute values of one Item element in the controlitem file, kept as strings
    /// without parsing.
    /// </summary>
    public class ControlItem
    {
        public string itemidx;
        public string rw;
        public string icon;
        public string name;
        public string constant;
    }
    /// <summary>
    /// Keyed by itemidx. Add throws ArgumentException on a repeated itemidx, which ends initialize
    /// before the control tables load.
    /// </summary>
    public static Dictionary<string, ControlItem> controlItem = new Dictionary<string, ControlItem>();

    /// <summary>
    /// Controller documents are keyed by their list.ini name, and servo documents by file name
    /// without extension. A file that fails to load is still stored, as an empty XmlDocument.
    /// </summary>
    public static Dictionary<string, XmlDocument> cm_1_0_documents = new Dictionary<string, XmlDocument>();
    public static Dictionary<string, XmlDocument> cm_2_0_documents = new Dictionary<string, XmlDocument>();
    public static Dictionary<string, XmlDocument> dxl_1_0_documents = new Dictionary<string, XmlDocument>();
    public static Dictionary<string, XmlDocument> dxl_2_0_documents = new Dictionary<string, XmlDocument>();
    /// <summary>
    /// Caches of single-node XPath results, keyed by document key plus XPath and kept separately
    /// per version. A null result is stored like any other.
    /// </summary>
    public static Dictionary<string, XmlNode>    cm_1_0_nodes = new Dictionary<string, XmlNode>();
    public static Dictionary<string, XmlNode>    cm_2_0_nodes = new Dictionary<string, XmlNode>();
    public static Dictionary<string, XmlNode>    dxl_1_0_nodes = new Dictionary<string, XmlNode>();
    public static Dictionary<string, XmlNode>    dxl_2_0_nodes = new Dictionary<string, XmlNode>();

    /// <summary>
    /// Computed on each read, so all three paths follow SybeVelPath.DataPath.
    /// </summary>
    public static string ConfigPath
    {
        get { return SybeVelPath.DataPath + "/Config"; }
    }

    public static string ControllerPath
    {
        get { return ConfigPath + "/Controller"; }
    }

    public static string DynamixelPath
    {
        get { return ConfigPath + "/Dynamixel"; }
    }

    /// <summary>
    /// Splits at the last '/' into folder and file name. A path without '/' gives LastIndexOf -1,
    /// and Substring(0, -1) throws ArgumentOutOfRangeException.
    /// </summary>
    public static string getFilePathFromAsset(string filepath)
    {
        string path = filepath.Substring(0, filepath.LastIndexOf("/"));
        string fileName = filepath.Substring(filepath.LastIndexOf("/") + 1);

        return getFilePathFromAsset(path, fileName);
    }


    /// <summary>
    /// Inserts the language code before the last extension and falls back when that file is
    /// missing. With code "de": "controlitem" gives "controlitem.de.xml", "list.ini" gives
    /// "list.de.ini", and "a.b.xml" gives "a.b.de.xml". If "list.de.ini" is missing, it tries
    /// "list.en.ini" and then "list.ini". The last candidate is returned whether or not it exists.
    /// </summary>
    public static string getFilePathFromAsset(string path, string fileName, bool withoutLanguageCode = false)
    {
        string languageCode = Localization.Instance.currentLanguageCode;

        string filepath = string.Empty;

        // Without this step, "Config" and "x.xml" would join to "Configx.xml".
        if (!path.EndsWith("/")) { path = path + "/"; }

        string[] splits = fileName.Split(new char[] { '.' });
        // With three or more parts, the name is rebuilt part by part and the code goes only before
        // the final part.
        if (splits.Length > 2)
        {
            filepath = path + splits[0];
            for (int i = 1; i < splits.Length; i++)
            {
                if (i == splits.Length - 1)
                {
                    filepath += withoutLanguageCode ? string.Format(".{0}", splits[i]) : string.Format(".{0}.{1}", languageCode, splits[i]);
                }
                else
                {
                    filepath = filepath + "." + splits[i];
                }
            }
        }
        else if (splits.Length == 2)
        {
            filepath = path + (withoutLanguageCode ? string.Format("{0}.{1}", splits[0], splits[1]) : string.Format("{0}.{1}.{2}", splits[0], languageCode, splits[1]));
        }
        else
        {
            // With no dot in the name, ".xml" is added as the extension.
            filepath = path + (withoutLanguageCode ? string.Format("{0}.xml", splits[0]) : string.Format("{0}.{1}.xml", splits[0], languageCode));
        }

        // The fallback runs only when a code was inserted; with withoutLanguageCode the built path
        // is returned as is.
        if (File.Exists(filepath) == false && withoutLanguageCode == false)
        {
            string replace = string.Format(".{0}.", languageCode);
            int idx = filepath.IndexOf(replace);
            // Only the first occurrence is replaced, and only when it is found past index 0.
            if (idx > 0)
            {
                string found = filepath.Substring(idx, replace.Length);
                filepath = filepath.Remove(idx, found.Length).Insert(idx, ".en.");
            }
            // When the current code is "en", the first replacement changes nothing, so this step
            // goes straight to the name without a code.
            if (File.Exists(filepath) == false)
            {
                replace = ".en.";
                idx = filepath.IndexOf(replace);
                if (idx > 0)
                {
                    string found = filepath.Substring(idx, replace.Length);
                    filepath = filepath.Remove(idx, found.Length).Insert(idx, ".");
                }
            }
        }

        return filepath;
    }

    public static XmlDocument getDocumentFromAsset(string filepath)
    {
        string path = filepath.Substring(0, filepath.LastIndexOf("/"));
        string fileName = filepath.Substring(filepath.LastIndexOf("/") + 1);

        return getDocumentFromAsset(path, fileName);
    }

    /// <summary>
    /// Exceptions from Load are logged and the empty document is returned. Callers then get no
    /// DocumentElement and empty GetElementsByTagName results instead of an exception. Exceptions
    /// from building the path are outside the try.
    /// </summary>
    public static XmlDocument getDocumentFromAsset(string path, string filename, bool withoutLanguageCode = false)
    {
        string filepath = getFilePathFromAsset(path, filename, withoutLanguageCode);
        XmlDocument document = new XmlDocument();
        try
        {
            document.Load(filepath);
        }
        catch (System.Exception exc)
        {
            Debug.LogError(exc.Message);
        }

        return document;
    }

    /// <summary>
    /// Reloads every table from disk. Both controller lists and the node caches are cleared first
    /// so that calling it again neither adds duplicate entries nor returns nodes of old documents.
    /// </summary>
    public static void initialize()
    {
		cm_1_0_list.Clear ();
		cm_2_0_list.Clear ();
		cm_1_0_nodes.Clear(); cm_2_0_nodes.Clear(); dxl_1_0_nodes.Clear(); dxl_2_0_nodes.Clear();
		// Resolves list.ini through the language fallback, for example "list.de.ini", then
		// "list.en.ini", then "list.ini".
		string filepath = getFilePathFromAsset( Path.Combine (ControllerPath, "list.ini"));
        string[] lines = null;
        string line = null;
        bool firstline = true;

        try
        {
            lines = File.ReadAllLines(filepath);
        }
        catch (FileNotFoundException)
        {
			// With no list.ini (or no folder for it) the method returns before loading the control
			// items or any control table, so those dictionaries keep their previous contents.
			return ;
        }
        catch (DirectoryNotFoundException)
        {
            return;
        }

        foreach (string l in lines)
        {
            line = l;
            if (firstline)
            {
                // Removes U+FEFF from the first line, so a byte order mark left in the text does
                // not stick to the version field and keep it from equalling "1.0".
                line = l.Replace("\uFEFF", String.Empty);
                firstline = false;
            }

            // Lines have the form version;name;product. Lines with fewer than three fields are
            // skipped, extra fields are ignored, and a first field starting with "//" skips the
            // line. Example: "1.0;A;B" adds name "A", product "B" to cm_1_0_list.
            string[] splits = line.Split(new char[] { ';' });
            if (splits.Length > 2)
            {
                ControllerListItem cli = new ControllerListItem();
                cli.name = splits[1];
                cli.product = splits[2];
                if (!splits[0].StartsWith("//"))
                {
                    if (splits[0] == "1.0")
                    {
                        cm_1_0_list.Add(cli);
                    }
                    else
                    {
                        cm_2_0_list.Add(cli);
                    }
                }
            }
        }

        controlItem.Clear();
        // Each Item needs the itemidx, rw, icon, name and const attributes. A missing one makes
        // GetNamedItem return null, and the NullReferenceException ends initialize.
        XmlDocument doc = getDocumentFromAsset(ConfigPath, "controlitem");

        XmlNodeList xnlist = doc.GetElementsByTagName("Item");
        for (int i = 0; i < xnlist.Count; i++)
        {
            ControlItem ci = new ControlItem();
            XmlNamedNodeMap map = xnlist.Item(i).Attributes;
            ci.itemidx = map.GetNamedItem("itemidx").Value;
            ci.rw = map.GetNamedItem("rw").Value;
            ci.icon = map.GetNamedItem("icon").Value;
            ci.name = map.GetNamedItem("name").Value;
            ci.constant = map.GetNamedItem("const").Value;
            controlItem.Add(ci.itemidx, ci);
        }

        cm_1_0_documents.Clear();
        cm_2_0_documents.Clear();
		for (int i=0; i<cm_1_0_list.Count; i++) {
            // The string overload of getDocumentFromAsset inserts the language code, for example
            // "A.de.xml", with the same fallback. A name listed twice makes Add throw
            // ArgumentException.
            string tablePath = System.IO.Path.Combine(ControllerPath, "Controltable/1.0/" + cm_1_0_list[i].name + ".xml");
			doc = getDocumentFromAsset(tablePath);
			cm_1_0_documents.Add (cm_1_0_list[i].name, doc);
		}		
		for (int i=0; i<cm_2_0_list.Count; i++) {
            string tablePath = System.IO.Path.Combine(ControllerPath, "Controltable/2.0/" + cm_2_0_list[i].name + ".xml");
			doc = getDocumentFromAsset ( tablePath );
			cm_2_0_documents.Add (cm_2_0_list[i].name, doc);
		}		

        dxl_1_0_documents.Clear();
        dxl_2_0_documents.Clear();

        string path = System.IO.Path.Combine (DynamixelPath, "Controltable/1.0");
        // Creating the folder lets GetFiles return an empty array instead of throwing
        // DirectoryNotFoundException.
        if (Directory.Exists(path) == false)
        {
            Directory.CreateDirectory(path);
        }
        string[] files = Directory.GetFiles(path);
        foreach (string f in files)
        {
            // Equals is case-sensitive, so only files whose extension is ".xml" in lower case are
            // loaded.
            if (Path.GetExtension(f).Equals(".xml") == false )
            {
                continue;
		    }
            // These files are read without a language code. "M.xml" is stored under "M", and
            // getFilePathFromAsset rebuilds its path unchanged.
            doc = getDocumentFromAsset(path, Path.GetFileName(f), true);
            dxl_1_0_documents.Add(Path.GetFileNameWithoutExtension(f), doc);
        }

        path = Path.Combine(DynamixelPath, "Controltable/2.0");
        if (Directory.Exists(path) == false)
        {
            Directory.CreateDirectory(path);
        }
        files = Directory.GetFiles(path);
        foreach (string f in files)
        {
            if (!Path.GetExtension(f).Equals(".xml"))
            {
                continue;
            }

            doc = getDocumentFromAsset(path, Path.GetFileName(f), true);
            dxl_2_0_documents.Add(Path.GetFileNameWithoutExtension(f), doc);
        }

    }

	public static XmlDocument getCMDocument(){
		return getCMDocument (TSKCommon.cm_version);
	}

	/// <summary>
	/// The controller is TSKCommon.platform; a platform that was not loaded throws
	/// KeyNotFoundException. Any version other than "1.0" selects the 2.0 set.
	/// </summary>
	public static XmlDocument getCMDocument(string cm_ver){
        if (cm_ver == "1.0")
            return cm_1_0_documents[TSKCommon.platform];
        else
            return cm_2_0_documents[TSKCommon.platform];
	}

    public static XmlDocument getDXLDocument(string key)
    {
        return getDXLDocument(TSKCommon.cm_version, key);
    }

    /// <summary>
    /// Same version rule as getCMDocument. key is a servo file name without extension, and an
    /// unknown key throws KeyNotFoundException.
    /// </summary>
    public static XmlDocument getDXLDocument(string cm_ver, string key)
    {
        if (cm_ver == "1.0")
            return dxl_1_0_documents[key];
        else
            return dxl_2_0_documents[key];
    }

    public static XmlNode getDXLSingleNode(string key, string attr, string attr_value)
    {
        // Uses TSKCommon.cm_version to choose the 1.0 or 2.0 set.
        return getDXLSingleNode(TSKCommon.cm_version, key, attr, attr_value);
    }

    /// <summary>
    /// Nodes are cached by servo model and XPath; a null result is cached too.
    /// </summary>
    public static XmlNode getDXLSingleNode(string cm_ver, string key, string attr, string attr_value)
    {
        XmlNode xnode = null;

        try
        {
            // attr_value is put into the XPath unescaped; a value containing a quote makes the
            // expression invalid, and the XPathException is logged and null is returned.
            string xpath = string.Format("//*[@{0}='{1}']", attr, attr_value);
            string cacheKey = key + xpath;

            if (cm_ver == "1.0")
            {
                if (dxl_1_0_nodes.ContainsKey(cacheKey))
                {
                    xnode = dxl_1_0_nodes[cacheKey];
                }
                else
                {
                    // An XPath error is thrown here, before Add, so a failed lookup is not cached.
                    // A KeyNotFoundException for an unknown key passes both handlers below.
                    xnode = dxl_1_0_documents[key].SelectSingleNode(xpath);
                    dxl_1_0_nodes.Add(cacheKey, xnode); 
                }
			}else{
                if (dxl_2_0_nodes.ContainsKey(cacheKey))
                {
                    xnode = dxl_2_0_nodes[cacheKey];
                }
                else
                {
                    xnode = dxl_2_0_documents[key].SelectSingleNode(xpath);
                    dxl_2_0_nodes.Add(cacheKey, xnode);
                }

			}
        }
        catch (XmlException exc)
        {
            Debug.LogError(exc.Message);
        }
        catch (System.Xml.XPath.XPathException exc)
        {
            Debug.LogError(exc.Message);
        }

        return xnode;
    }

	public static XmlNode getCMSingleNode(string attr, string attr_value){
		// Uses the current cm_version and platform as version and controller.
		return getCMSingleNode(TSKCommon.cm_version, TSKCommon.platform, attr, attr_value);
	}
        
    /// <summary>
    /// Works the same way as getDXLSingleNode: the cache is keyed by controller and XPath, and a
    /// missing controller throws past the XML handlers.
    /// </summary>
    public static XmlNode getCMSingleNode(string cm_ver, string cm, string attr, string attr_value)
    {
        XmlNode xnode = null;

        try
        {
            // Built the same way as in getDXLSingleNode, with the controller name in front of the
            // XPath.
            string xpath = string.Format("//*[@{0}='{1}']", attr, attr_value);
            string cacheKey = cm + xpath;
            if (cm_ver == "1.0")
            {
                if (cm_1_0_nodes.ContainsKey(cacheKey))
                {
                    xnode = cm_1_0_nodes[cacheKey];
                }
                else
                {
                    xnode = cm_1_0_documents[cm].SelectSingleNode(xpath);
                    cm_1_0_nodes.Add(cacheKey, xnode);
                }
			}else{
                if (cm_2_0_nodes.ContainsKey(cacheKey))
                {
                    xnode = cm_2_0_nodes[cacheKey];
                }
                else
                {
                    xnode = cm_2_0_documents[cm].SelectSingleNode(xpath);
                    cm_2_0_nodes.Add(cacheKey, xnode);
                }

			}
        }
        catch (XmlException exc)
        {
            Debug.LogError(exc.Message);
        }
        catch (System.Xml.XPath.XPathException exc)
        {
            Debug.LogError(exc.Message);
        }

        return xnode;
    }


}
