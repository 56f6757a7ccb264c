//A small working replacement of the maker's general helper library HelpersObnorelPublic,
//written from this project's calls: only the members that it calls.
using System;
using System.IO;
using System.Data;
using System.Reflection;
using System.Collections;
using System.Collections.Generic;
using HelpersObnorelPublic.Structures;

namespace HelpersObnorelPublic.Structures
{
	public class Enumm
	{
		public string Name { get; set; }
		public int Value { get; set; }
	}
}

namespace HelpersObnorelPublic
{
	public class Common
	{
		//a random hexadecimal GUID of that length
		public static string NewGUID(int length)
		{
			string GUID = "";
			while(GUID.Length < length)
				GUID += Guid.NewGuid().ToString("N");
			return GUID.Substring(0, length);
		}
		
		public static string ArrayToString(ArrayList list, string separator)
		{
			return ArrayToString(list, separator, "", "");
		}
		
		//each item between prefix and suffix, joined by separator
		public static string ArrayToString(ArrayList list, string separator, string prefix, string suffix)
		{
			List<string> items = new List<string>();
			foreach(object item in list)
				items.Add(prefix + Convert.ToString(item) + suffix);
			return string.Join(separator, items);
		}
		
		//the non-empty items of text, each converted to type
		public static ArrayList StringToArrayList(string text, string separator, Type type)
		{
			ArrayList list = new ArrayList();
			foreach(string item in (text ?? "").Split(separator, StringSplitOptions.RemoveEmptyEntries))
				list.Add(Convert.ChangeType(item, type));
			return list;
		}
	}
	
	public class Converts
	{
		//the names and values of an enum, in order of value or, with sortByName, of name
		public static List<Enumm> EnumToGeneric(Type enumType, bool sortByName)
		{
			List<Enumm> list = new List<Enumm>();
			foreach(object value in Enum.GetValues(enumType))
				list.Add(new Enumm { Name = value.ToString(), Value = Convert.ToInt32(value) });
			if(sortByName)
				list.Sort(delegate(Enumm x, Enumm y) { return string.CompareOrdinal(x.Name, y.Name); });
			return list;
		}
	}
	
	public class Data
	{
		//rows to objects, each column into the property of its name
		public static List<T> DataTableToList<T>(DataTable table) where T : new()
		{
			List<T> list = new List<T>();
			foreach(DataRow dr in table.Rows)
			{
				T item = new T();
				foreach(PropertyInfo property in typeof(T).GetProperties())
				{
					if(table.Columns.Contains(property.Name) && !(dr[property.Name] is DBNull))
						property.SetValue(item, Convert.ChangeType(dr[property.Name], property.PropertyType));
				}
				list.Add(item);
			}
			return list;
		}
		
		//objects to a table with a typed column for each property
		public static DataTable ListToDataTable<T>(List<T> list, string tableName)
		{
			DataTable table = new DataTable(tableName);
			PropertyInfo[] properties = typeof(T).GetProperties();
			foreach(PropertyInfo property in properties)
				table.Columns.Add(property.Name, property.PropertyType);
			foreach(T item in list)
			{
				DataRow dr = table.NewRow();
				foreach(PropertyInfo property in properties)
					dr[property.Name] = property.GetValue(item) ?? DBNull.Value;
				table.Rows.Add(dr);
			}
			return table;
		}
	}
	
	public class InOut
	{
		//the file's text, or "" with error set
		public static string FileToString(ref string error, string path)
		{
			try
			{
				return File.ReadAllText(path);
			}
			catch(Exception ex)
			{
				error = ex.Message;
				return "";
			}
		}
		
		public static void DeleteDirectory(string path)
		{
			if(Directory.Exists(path))
				Directory.Delete(path, true);
		}
	}
}
