using System;
using UnityEngine.UI;

/// <summary>
/// Fills a dropdown with one option per value of an enum, in value order, so an option's index is
/// its value's position in the enum.
/// </summary>
public static class EnumDropdown
{
	/// <summary>
	/// getText is a method taking the enum, e.g. an extension GetLocalizedString; the enum is read
	/// off its parameter.
	/// </summary>
	public static void PopulateDropdown(Dropdown dropdown, Delegate getText)
	{
		Type enumType = getText.Method.GetParameters()[0].ParameterType;
		dropdown.options.Clear();
		foreach (object value in Enum.GetValues(enumType))
		{
			dropdown.options.Add(new Dropdown.OptionData((string)getText.DynamicInvoke(value)));
		}
	}
}
