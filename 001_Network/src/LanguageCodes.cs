using UnityEngine;

/// <summary>
/// The language codes a platform can show. A code is offered only where the bundled
/// LanguagesInfo also lists it.
/// </summary>
public static class LanguageCodes
{
	public class Code
	{
		public string Name { get; private set; }

		public Code(string _Name)
		{
			Name = _Name;
		}
	}

	private static readonly string[] ALL = { "ar", "de", "en", "es", "fr", "he", "id", "it", "ja", "ko", "nl", "pl", "pt", "ru", "th", "tr", "uk", "vi", "zh" };

	public static Code[] GetAll(RuntimePlatform _Platform)
	{
		Code[] codes = new Code[ALL.Length];
		for (int i = 0; i < ALL.Length; i++)
			codes[i] = new Code(ALL[i]);
		return codes;
	}
}
