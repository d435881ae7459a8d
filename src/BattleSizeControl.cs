/*
 * Steps Index through Items without wrapping. Each Set shows the matching label and background and
 * sets the battle's target width and height.
 */
using UnityEngine;

public class BattleSizeControl : MonoBehaviour
{
	public UITexture Background; 
	public string[] Backgrounds; 

	public UILabel Label; 
	public string[] Items;

	public int Index;
	
	public void OnEnable()
	{
		Set ();
	}
	
	public void Next()
	{
		if(Index == Items.Length - 1)
		{
			return; 
		}
		
		Index++;
		
		Set();
	}
	
	public void Prev()
	{
		if(Index == 0)
		{
			return; 
		}
		
		Index--;
		
		Set();
	}
	
	public void Set()
	{
		Background.mainTexture = ResolutionSwitchController.LoadTexture(Backgrounds[Index]); 

		// The size is Index+3, so index 0 gives a 3x3 board and index 2 gives 5x5.
		Battle.TargetWidth = Index+3; 
		Battle.TargetHeight = Index+3; 

		Label.text = Items[Index];
	}
}
