using I2.Loc;

/// <summary>
/// Localized text by key, through I2's LocalizationManager in the current language. Arguments fill
/// the {0}, {1}, ... places of the text. A key with no translation comes back as the key itself.
/// </summary>
public static class Localizer
{
	/// <summary>
	/// Also an extension, like the overload with arguments: "some_key".Key() reads the same.
	/// </summary>
	public static string Key(this string key)
	{
		string text = LocalizationManager.GetTranslation(key);
		return string.IsNullOrEmpty(text) ? key : text;
	}

	public static string Key(this string key, params string[] args)
	{
		return string.Format(Key(key), args);
	}

	/// <summary>
	/// The plural key's text when plural is true, the singular key's otherwise.
	/// </summary>
	public static string PluralKey(string singularKey, string pluralKey, bool plural, string[] args = null)
	{
		string key = plural ? pluralKey : singularKey;
		return args == null ? Key(key) : Key(key, args);
	}
}
