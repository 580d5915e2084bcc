/*
 * Declares index-based data access; SetData returns the interface so calls can chain.
 */
using UnityEngine;

namespace SybeVel {
	public interface IUiGetSet {
		IUiGetSet SetData(int idx, object data);
		string GetData(int idx);
	}
}
