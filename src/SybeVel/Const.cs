using UnityEngine;

namespace SybeVel {
	public static class Const {
		/// <summary>
		/// "Not set" markers for positions and sizes; see Math.IsNanVector2 and IsNanVector3.
		/// </summary>
		public static readonly Vector2 NAN_VECTOR2 = new Vector2(float.NaN, float.NaN);
		public static readonly Vector3 NAN_VECTOR3 = new Vector3(float.NaN, float.NaN, float.NaN);

		/// <summary>
		/// Time of the last screen size change; parts compare it with the time they last laid
		/// themselves out.
		/// </summary>
		public static float changingResolutionTime = -1;

		/// <summary>
		/// The screen size in UI units, as of the last poll.
		/// </summary>
		public static Vector2 ScreenSize = Vector2.zero;

		public static UIRoot Root {
			get { return UIRoot.list.Count > 0 ? UIRoot.list[0] : Object.FindObjectOfType<UIRoot>(); }
		}

		/// <summary>
		/// On a change of the screen size, records it, stamps changingResolutionTime and sends
		/// OnChangeResolution to every object of the scene. A screen with no size yet counts as
		/// the default resolution.
		/// </summary>
		public static void PollScreenSize(Vector2 defaultResolution) {
			Vector2 size = new Vector2(Screen.width, Screen.height);
			if (size.x <= 0 || size.y <= 0) size = defaultResolution;

			UIRoot root = Root;
			if (root != null) size *= root.pixelSizeAdjustment;

			if (size == ScreenSize) return;

			ScreenSize = size;
			changingResolutionTime = Time.realtimeSinceStartup;

			foreach (GameObject go in Object.FindObjectsOfType(typeof(GameObject))) {
				if (go.transform.parent == null)
					go.BroadcastMessage("OnChangeResolution", SendMessageOptions.DontRequireReceiver);
			}
		}
	}
}
