using UnityEngine;
using System.Collections;

namespace DaldeTec
{
public class GooglePlayObbUtil
{
	public enum State
	{
		NO_EXTERNAL_STORAGE,
		OBB_MISSING,
		OBB_DOWNLOADED
	}

	private string mExpansionPath;

	public GooglePlayObbUtil()
	{
	}

	/// <summary>
	/// Returns OBB_DOWNLOADED without checking when the downloader is disabled. Call this before
	/// downloadOBB, which relies on mExpansionPath set here.
	/// </summary>
	public State initialize()
	{
		if(!Settings.Instance.UseGooglePlayOBBDownloader) return State.OBB_DOWNLOADED;
		
		mExpansionPath = GooglePlayDownloader.GetExpansionFilePath();
		if (mExpansionPath == null) return State.NO_EXTERNAL_STORAGE;
		return GooglePlayDownloader.GetMainOBBPath(mExpansionPath) == null ? State.OBB_MISSING : State.OBB_DOWNLOADED;
	}
	
	public IEnumerator downloadOBB()
	{
		GooglePlayDownloader.FetchOBB();
		// Polls every half second until the main OBB appears; there is no timeout.
		while (GooglePlayDownloader.GetMainOBBPath(mExpansionPath) == null) 
		{
			yield return new WaitForSeconds(0.5f);
		}
	}
}

}
