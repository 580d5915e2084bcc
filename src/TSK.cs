/*
 * String constants for keywords, parameter kinds, operators, line markers and controller names,
 * plus the colors used for each kind of token. Several values match literals that other code
 * compares directly, so editing a constant here does not update those comparisons.
 */
using UnityEngine;

public static class TSK
{
    public static class KEYWORD
    {
        public const string UNKNOWN = "UNKNOWN";
        public const string LOW = "LOW";
        public const string HIGH = "HIGH";
        public const string CCW = "CCW";
        public const string CW = "CW";
        public const string TRUE = "TRUE";
        public const string FALSE = "FALSE";
        public const string U = "U";
        public const string D = "D";
        public const string L = "L";
        public const string R = "R";
        public const string S = "S";

        public const string NUM_NONE = "--";
        public const string NUM0 = "0";
        public const string NUM1 = "1";
        public const string NUM2 = "2";
        public const string NUM3 = "3";
        public const string NUM4 = "4";
        public const string NUM5 = "5";
        public const string NUM6 = "6";
        public const string NUM7 = "7";

        /// <summary>
        /// These are the same "o", "x" and "-" that TSKCommand.getLineState tests. They are also
        /// the line prefixes makeSrcTree checks: lines starting with "o" or "-" are kept and lines
        /// starting with "x" are dropped.
        /// </summary>
        public const string ENABLE = "o";
        public const string DISABLE = "x";
        public const string BLANK = "-";

        public const string PLUS = "+";
        /// <summary>
        /// MINUS has the same value as BLANK, so a plain string comparison cannot tell the two
        /// apart.
        /// </summary>
        public const string MINUS = "-";
        public const string STAR = "*";
        public const string SLASH = "/";
        public const string PERCENT = "%";
        public const string AND = "&";
        public const string AND2 = "&&";
        public const string OR = "|";
        public const string OR2 = "||";
        public const string EQUAL = "==";
        public const string NOT_EQUAL = "!=";
        public const string GREATER = ">";
        public const string GREATER_EQUAL = ">=";
        public const string LESS = "<";
        public const string LESS_EQUAL = "<=";
        public const string QUESTION = "?";

        public const string ON = "ON";
        public const string OFF = "OFF";

        public const string SPACE = " ";

        /// <summary>
        /// V1 equals the "1.0" that HWProperty compares for cm_version and for list.ini's first
        /// field. Any other version string selects the 2.0 tables there.
        /// </summary>
        public const string V1 = "1.0";
        public const string V2 = "2.0";

        /// <summary>
        /// The values are fixed strings and do not always follow the identifier; CM100A, for
        /// example, holds "CM-101".
        /// </summary>
        public const string CM510 = "CM-510";
        public const string CM530 = "CM-530";
        public const string CM100 = "CM-100";
        public const string CM100A = "CM-101";
        public const string CM150 = "CM-150";
        public const string CM5 = "CM-5";
        public const string CM200 = "CM-200";
        public const string CM700 = "CM-700";
        public const string OPENCM904 = "OpenCM9.04";
        public const string OPENCM70 = "OpenCM7.0";
        public const string CAR_CONT = "CAR_CONT";
        public const string OLLO = "ollo";
        public const string BIOLOID = "bioloid";
        public const string BIOLOID2 = "bioloid2";
        public const string UNDEFINE = "undefine";

        /// <summary>
        /// Parameter-kind prefixes. GetVarList splits parameters on ':' and compares the first
        /// field with these.
        /// </summary>
        public const string PARAM_SRC = "param_src";
        public const string PARAM_DEST = "param_dest";
        public const string PARAM_VAR = "param_var";
        public const string PARAM_TEXT = "param_text";

        public const string LADDR_SRC = "laddr_src";
        public const string LADDR_DEST = "laddr_dest";

        public const string FADDR_SRC = "faddr_src";
        public const string FADDR_DEST = "faddr_dest";

        public const string VERSION = "version";

        public const string ADDRESS = "address";
        public const string AUX = "aux";
        public const string AUX_CUSTOM = "aux_custom";
        public const string AUX_SERVO = "aux_servo";
        public const string MOTION = "motion";
        public const string MOTOR = "motor";
        public const string MOTOR2 = "motor2";
        public const string MOTOR3 = "motor3";
        public const string MOTOR4 = "motor4";
        public const string S1 = "s1";
        public const string IR_ARRAY = "ir_array";
        public const string MATRIX = "matrix";

        /// <summary>
        /// GetVarList checks the second parameter field against VAR and CUSTOM. For "var" it takes
        /// the third field as a variable name; for "custom" it takes the fourth and fifth.
        /// </summary>
        public const string VAR = "var";
        public const string CONST = "const";
        public const string CUSTOM = "custom";
        public const string R_CUSTOM = "rcustom";
        public const string CM_CUSTOM = "cm_custom";
        public const string CM = "cm";
        public const string SMART = "smart";

        public const string AOP = "aop";
        public const string LOP = "lop";
        public const string ROP = "rop";

        public const string INVALID_TSK_FILE = "INVALID_TSK_FILE";
        public const string VERSION_MISMATCH = "VERSION_MISMATCH";

        public const string START = "start";
        public const string IF = "if";
        public const string CONTIF = "contif";
        public const string ELSEIF = "elseif";
        public const string THEN = "then";
        public const string ELSE = "else";
        public const string LOAD = "load";
        public const string LABEL = "label";
        public const string JUMP = "jump";
        public const string COMPUTE = "compute";
        public const string WHILE = "while";
        public const string WHILE_1 = "while(1)";
        public const string FOR = "for";
        public const string BREAK = "break";
        public const string WAIT = "wait";
        public const string CALLBACK = "callback";
        public const string FUNCTION = "function";
        public const string CALL = "call";
        public const string RETURN = "return";
        public const string MAIN = "main";
        /// <summary>
        /// COMMENT is "//", the same prefix that initialize uses to skip list.ini lines.
        /// </summary>
        public const string COMMENT = "//";

        public const string END = "end";
        public const string BEGIN = "begin";
        public const string EXIT = "exit";
    }

    public static class COLOR
    {
        /// <summary>
        /// Color32 channels are bytes from 0 to 255 and convert to Color's 0 to 1 floats. Every
        /// entry has alpha 255 or is Color.black, so each color is opaque. The fields are static
        /// and not readonly, so an assignment anywhere changes the color for every later reader.
        /// </summary>
        public static Color Default = Color.black;
        public static Color Keyword = new Color32(50, 50, 255, 255);
        public static Color Comment = new Color32(50, 150, 50, 255);
        public static Color Disable = new Color32(111, 111, 111, 255);
        public static Color Function = new Color32(255, 134, 0, 255);
        public static Color Label = new Color32(150, 100, 150, 255);
        public static Color Variable = new Color32(255, 50, 50, 255);
        public static Color Const = new Color32(0, 137, 174, 255);
        public static Color ItemBack = new Color32(255, 251, 193, 255);
        public static Color Item = new Color32(0, 0, 0, 255);
        public static Color Selected = new Color32(145, 205, 208, 255);
    }

}
