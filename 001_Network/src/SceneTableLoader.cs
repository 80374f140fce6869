/*
 * Loads a table into the top-left multiview slot. LoadTable detaches the slot's current view,
 * frees resources and starts LoadAsync. LoadAsync checks for the "Table.unity" bundle, loads the
 * subclass's scene additively and makes it active. It then finds a SceneTable, attaches that table
 * to the slot, switches to it and runs its Init. After Init, it opens the gifts dialog, logs the
 * join and removes the blurred loader.
 */
using System.Collections.Generic;
using System.Collections;
using UnityEngine;
using UnityEngine.SceneManagement;

public abstract class SceneTableLoader : TableLoader
{		
	protected const float LOAD_TABLE_PROGRESS_MIN = 0.0f;
	protected const float LOAD_TABLE_PROGRESS_LIMIT = 0.7f;

	public abstract string SceneFileName
	{
		get;
	}

	protected void LoadTable(Session _Info)
	{
		UpdateProgress(LOAD_TABLE_PROGRESS_MIN);
		MultiviewManager.instance.DetachViewFromSlot(MultiviewSlot.TopLeft);
		
		FreeResources();
		StartCoroutine(LoadAsync(MultiviewSlot.TopLeft, _Info));
	}

	protected IEnumerator LoadAsync(MultiviewSlot _Slot, Session _Info)
	{
		UpdateProgress(LOAD_TABLE_PROGRESS_MIN);
		Print.Log("Start loading roulette scene");
		yield return StartCoroutine(AssetBundleManager.instance.CheckBundleCoroutine("Table.unity"));
		AssetBundle __TableBundle = AssetBundleManager.instance.GetLocalBundle("Table.unity");
		// A missing bundle is not an error: the scene load below goes ahead either way.
		if(__TableBundle != null)
		{
			Print.Log("Downloaded bundle, loading it");
			__TableBundle.LoadAllAssets();
			Print.Log("Loaded bundle, loading scene");
		}
		else
		{
			Print.Log("Not using asset bundles for scene");
		}
		yield return SceneManager.LoadSceneAsync(SceneFileName, LoadSceneMode.Additive);
		// The scene is made active only after LoadSceneAsync has finished, because it cannot be
		// looked up by name before then.
		SceneManager.SetActiveScene(SceneManager.GetSceneByName(SceneFileName));
		
		yield return new WaitForEndOfFrame();
		yield return new WaitForEndOfFrame();
		
		SceneTable __Scene = (SceneTable)FindObjectOfType(typeof(SceneTable));
		__Scene.name = MenuUtils.CreateViewName(_Slot, __Scene.GetType());
		
		MultiviewManager.instance.AttachViewToSlot(_Slot, __Scene);		
		MultiviewManager.instance.SwitchToView(_Slot);		
		yield return StartCoroutine(__Scene.Init(_Info, SceneFileName, delegate(float _Progress){
			// Table Init progress fills 0.7–1.0. Example: 0.5 maps to 0.7 + 0.3 × 0.5 = 0.85.
			UpdateProgress(LOAD_TABLE_PROGRESS_LIMIT + (1-LOAD_TABLE_PROGRESS_LIMIT)*_Progress);	}));
		
		UIDialogGiftsShop.Instantiate(__Scene, null, null, null, true);
		
		StatisticManager.LogTableJoined(_Info.Spectate);
		
		UpdateProgress(1.0f);
		UIBlurredLoader.DestroyInstance();
	}
	
	private void UpdateProgress(float _Progress)
	{		
	}
}
