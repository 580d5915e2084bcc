using System.Collections.Generic;
using UnityEngine;

namespace SybeVel {
	public static class Helper {
		/// <summary>
		/// Every T in the scene, active or not.
		/// </summary>
		public static List<T> FindObjectsInScene<T>() where T : Component {
			List<T> found = new List<T>();
			foreach (Object o in Resources.FindObjectsOfTypeAll(typeof(T)))
				found.Add((T)o);
			return found;
		}

		/// <summary>
		/// Keeps what a number or an expression can hold (digits, ". + - * / ( )") and control
		/// characters such as Backspace and Enter.
		/// </summary>
		public static string FilterNumeric(string input) {
			System.Text.StringBuilder kept = new System.Text.StringBuilder();
			foreach (char ch in input) {
				if (char.IsDigit(ch) || ".+-*/()".IndexOf(ch) >= 0 || ch < ' ')
					kept.Append(ch);
			}
			return kept.ToString();
		}
	}
}
