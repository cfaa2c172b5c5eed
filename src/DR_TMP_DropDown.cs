using System.Collections.Generic;
using TMPro;

/// <summary>
/// TMP drop-down with options that are shown but locked (grades above the user's own): a locked
/// option can't be picked, and picking one leaves the value where it was.
/// </summary>
public class DR_TMP_DropDown : TMP_Dropdown
{
    readonly List<int> disableOptions = new List<int>();

    public void ClearDisableOptions() => disableOptions.Clear();

    public void AddDisableOptions(List<int> indexes) => disableOptions.AddRange(indexes);

    public override int value
    {
        get => base.value;
        set
        {
            if (!disableOptions.Contains(value)) base.value = value;
        }
    }
}
