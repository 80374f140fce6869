// Stand-in for the native photo picker plugin (camera / gallery prompt) the scripts call. There
// is no device camera or photo library here: no prompt type is supported, and promptPhoto gives
// no photo and never calls back.
using System;

public static class PhotoPicker
{
	/// <summary>
	/// Where the photo is taken from.
	/// </summary>
	public enum PromptType
	{
		PROMPT_CAMERA,
		BackgroundFromCamera
	}

	public static bool supportPromtType(PromptType _Type)
	{
		return false;
	}

	/// <summary>
	/// Would save the photo as _FileName (scaled to fit _Width x _Height) and call _OnSuccess with
	/// its path, or _OnFail with an error, or _OnCancel; here nothing happens and nothing is called.
	/// </summary>
	public static void promptPhoto(PromptType _Type, string _FileName, int _Width, int _Height, bool _Crop, Action<string> _OnSuccess, Action<string> _OnFail, Action _OnCancel = null)
	{
	}
}
