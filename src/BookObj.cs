/*
 * Plain holder for one book row's version, grades and name, filled by Data.GetBookObjs from
 * CourseData rows.
 */
using UnityEngine;
using Mono.Data.Sqlite;
using DevelopEngine;

public class BookObj
{
	public string version;
	public string grades;
	public string name;

	public BookObj(string version, string grades, string name)
	{
		this.version = version;
		this.grades = grades;
		this.name = name;
	}
}
