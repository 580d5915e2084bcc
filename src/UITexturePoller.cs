/*
 * Passes a given texture straight to the serialized UITexture control; enabling the component does
 * nothing.
 */
using UnityEngine;

public class UITexturePoller : MonoBehaviour 
{
	#region PRIVATE
	
	[SerializeField]
	UITexture	_textureControl;
	
	#endregion

	#region UNITY_CALLBACK

	void OnEnable()
	{
	}

	#endregion

	#region PUBLIC_METHOD

	public void SetTexture(Texture2D texture)
	{
		_textureControl.mainTexture = texture;
	}

	#endregion
}
