/*
 * Builds one ProvinceData from pasted text and logs it as indented JSON. provinceButton must run
 * first, then cityButton once, then regionButton once per city in city order.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class DebugPanel : MonoBehaviour
{
    public InputField inputField;

    public ProvinceData provinceData;
    public int regionIdx = 0;

    public void provinceButton()
    {
        provinceData = new ProvinceData();
        provinceData.provinceName = inputField.text.Trim();
        provinceData.cityDatas = new List<CityData>();
    }

    public void cityButton()
    {
        // \r\n is replaced before \n so Windows line ends leave no stray \r; the result is one
        // tab-separated list, so "A\r\nB\nC" gives three cities.
        var text = inputField.text.Trim().Replace("\r\n", "\t").Replace("\n", "\t");
        var strs = text.Split('\t');
        foreach (var str in strs)
        {
            if (str == null || str == "") continue;
            var cityData = new CityData();
            cityData.cityName = str;
            cityData.countyList = new List<string>();
            provinceData.cityDatas.Add(cityData);
        }
        regionIdx = 0;
    }

    public void regionButton()
    {
        var text = inputField.text.Trim().Replace("\r\n", "\t").Replace("\n", "\t");
        var strs = text.Split('\t');
        foreach (var str in strs)
        {
            if (str == null || str == "") continue;
            // Adds to the city at regionIdx; once regionIdx reaches the city count, this index
            // throws.
            provinceData.cityDatas[regionIdx].countyList.Add(str);
        }
        regionIdx++;
    }

    public void debug()
    {
        Debug.Log(JsonUtility.ToJson(provinceData,true));
    }
}
