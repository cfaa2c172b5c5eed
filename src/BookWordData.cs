using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// 课本数据结构
/// </summary>
[Serializable]
public class BookWordData
{
	[Serializable]
	public class UnitWordStruct
	{
		public string unitname;								//课本单元名称
		public int unittype;				//课本级别 0--初级，1--高级
		public string scenename;									//场景名称 linkorder.tag中设置的转化场景名称
		public string coachname;									//AI名称 3c出场的AI名称
		public List<string> speakers;								//增强对话时用到的角色数组
		public List<string> words;				//本单元所有的单词
		public List<string> paragraphids;				//本单元所有的短文ID
		public List<string> dialogueids;				//本单元所有的对话id
		public List<string> problemids;					//本单元所有的问题链接id
		public List<string> grammars;					//本单元所有的语法点
	}
	public List<UnitWordStruct> units;					//所有课本单元数组

	/// <summary>
	/// 查询当前课本单元数据
	/// </summary>
	/// <param name="name">单元名</param>
	/// <returns>课本单元数据结构</returns>
	public UnitWordStruct FindUnit(string name)
	{
		// First unit by name regardless of level; null when none matches.
		return units.Find(u => u.unitname == name);
	}

	/// <summary>
	/// 课本单元查询
	/// </summary>
	/// <param name="name">单元名</param>
	/// <param name="type">课本级别 0--初级，1--高级</param>
	/// <returns>课本单元数据结构</returns>
	public UnitWordStruct FindUnit(string name, int type)
	{
		// Matches both name and level, so basic and advanced units may share a name.
		return units.Find(u => u.unitname == name && u.unittype == type);
	}
}
