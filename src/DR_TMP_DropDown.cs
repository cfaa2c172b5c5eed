using System.Collections.Generic;
using TMPro;

/// <summary>
/// TMP drop-down with options that are shown but locked (grades above the user's own).
/// </summary>
public class DR_TMP_DropDown : TMP_Dropdown
{
    readonly List<int> disableOptions = new List<int>();

    public void ClearDisableOptions() => disableOptions.Clear();

    public void AddDisableOptions(List<int> indexes) => disableOptions.AddRange(indexes);
}
