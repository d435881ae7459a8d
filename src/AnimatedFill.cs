/*
 * Copies fill onto this object's UISprite fill amount every LateUpdate, in edit mode too.
 */
using UnityEngine;

[ExecuteInEditMode]
public class AnimatedFill : MonoBehaviour
{
	[Range(0f, 1f)]
	public float fill = 1f;
	
	UISprite mSprite;
	
	void OnEnable()
	{
		mSprite = GetComponent<UISprite>();
		LateUpdate();
	}
	
	void LateUpdate()
	{
		if (mSprite != null)
		{
			mSprite.fillAmount = fill;
		}
	}
}
