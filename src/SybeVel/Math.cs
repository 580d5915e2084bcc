using System.Globalization;
using UnityEngine;

namespace SybeVel {
	public static class Math {
		public static bool IsNanVector2(Vector2 v) {
			return float.IsNaN(v.x) || float.IsNaN(v.y);
		}

		public static bool IsNanVector3(Vector3 v) {
			return float.IsNaN(v.x) || float.IsNaN(v.y) || float.IsNaN(v.z);
		}

		/// <summary>
		/// Works out an expression of numbers, + - * / and brackets, e.g. "2*(3+1)" gives 8.
		/// Text that is no expression gives 0.
		/// </summary>
		public static float Calculator(string expression) {
			int pos = 0;
			// Spaces are removed first, so "1 2" reads as 12. Null reads as empty, which fails to
			// parse and gives 0.
			string text = (expression ?? string.Empty).Replace(" ", string.Empty);
			float value;
			// Text left over after a full expression, as in "2)", also gives 0.
			if (!_Sum(text, ref pos, out value) || pos != text.Length) return 0f;
			return value;
		}

		/// <summary>
		/// Sums hold products and products hold factors, so * and / bind tighter than + and -. Both
		/// loops go left to right, so "8-2-1" gives 5.
		/// </summary>
		static bool _Sum(string s, ref int pos, out float value) {
			if (!_Product(s, ref pos, out value)) return false;
			while (pos < s.Length && (s[pos] == '+' || s[pos] == '-')) {
				char op = s[pos++];
				float right;
				if (!_Product(s, ref pos, out right)) return false;
				value = op == '+' ? value + right : value - right;
			}
			return true;
		}

		static bool _Product(string s, ref int pos, out float value) {
			if (!_Factor(s, ref pos, out value)) return false;
			while (pos < s.Length && (s[pos] == '*' || s[pos] == '/')) {
				char op = s[pos++];
				float right;
				if (!_Factor(s, ref pos, out right)) return false;
				// This is float division, so "1/0" gives infinity rather than 0.
				value = op == '*' ? value * right : value / right;
			}
			return true;
		}

		static bool _Factor(string s, ref int pos, out float value) {
			value = 0f;
			if (pos >= s.Length) return false;
			// A sign applies to the next factor only and may repeat: "--2" gives 2, and "-2*3"
			// gives -6.
			if (s[pos] == '-' || s[pos] == '+') {
				bool negative = s[pos++] == '-';
				if (!_Factor(s, ref pos, out value)) return false;
				if (negative) value = -value;
				return true;
			}
			if (s[pos] == '(') {
				pos++;
				if (!_Sum(s, ref pos, out value) || pos >= s.Length || s[pos] != ')') return false;
				pos++;
				return true;
			}
			int start = pos;
			while (pos < s.Length && (char.IsDigit(s[pos]) || s[pos] == '.')) pos++;
			// Only digits and dots are read, so an exponent as in "1e3" leaves text over and gives
			// 0. The invariant culture makes the dot the decimal point on every locale.
			return float.TryParse(s.Substring(start, pos - start), NumberStyles.Float, CultureInfo.InvariantCulture, out value);
		}
	}
}
