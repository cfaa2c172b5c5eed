using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Course catalogue loaded from CourseData.json in the book bundle.
/// </summary>
[System.Serializable]
public class CourseData
{
	/// <summary>
	/// 课本数据
	/// </summary>
	public List<CoursesStruct> courses;
	[Serializable]
	public struct CoursesStruct
	{
		/// <summary>
		/// 课本Id
		/// </summary>
		public string courseid;

		/// <summary>
		/// 课本名
		/// </summary>
		public string coursename;
		
		/// <summary>
		/// 不同课本时间不同
		/// </summary>
		public float classtime;
		
		/// <summary>
		/// 课本对应版本和年级
		/// </summary>
		public List<BookStruct> books;
		
		/// <summary>
		/// 课本版本信息
		/// </summary>
		[Serializable]
		public struct BookStruct
		{
			/// <summary>
			/// 版本ID
			/// </summary>
			public string version;
			
			/// <summary>
			/// 年级
			/// </summary>
			public List<int> grades;
		}
	}

	/// <summary>
	/// 中文版本名
	/// </summary>
	public List<VersionNamesStruct> versionnames;

	/// <summary>
	/// Maps a version ID to its Chinese display name.
	/// </summary>
	[Serializable]
	public struct VersionNamesStruct
	{
		public string version;
		public string name;
	}
}
