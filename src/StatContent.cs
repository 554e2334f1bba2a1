/*
 * Shows one stat entry: SetContent sets the title and description text, while SetTitle and
 * SetDescription each set one.
 */
using UnityEngine;

public class StatContent : MonoBehaviour {

	public tk2dTextMesh mTitle;
	public tk2dTextMesh mDescription;
	public void SetContent(string title, string desc)
	{
		mTitle.text = title;
		mDescription.text = desc;
	}
	
	public void SetTitle(string title)
	{
		mTitle.text = title;
	}
	
	public void SetDescription(string desc)
	{
		mDescription.text = desc;
	}
}
