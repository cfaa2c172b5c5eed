/*
 * Serializable three-level address list: provinces hold cities, and each city holds its county
 * names as plain strings.
 */
using System.Collections.Generic;
using UnityEngine;

[System.Serializable]
public class AddressData
{
	public List<ProvinceData> provinceDatas;
}

[System.Serializable]
public class ProvinceData
{
	public string provinceName;//省名
	public List<CityData> cityDatas;//城市名等数据
}

[System.Serializable]
public class CityData
{
	public string cityName;//城市名
	public List<string> countyList;//区县名
}
