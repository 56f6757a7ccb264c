/*
 * A static MySQL access layer, a decryptor for dump strings, and small lookup types. Every SQL2
 * query goes through Run, which opens a fresh connection from the shared ConnectionString and
 * binds positional values as @p0, @p1 and so on. It disposes the connection and command once the
 * action returns. Fill, GetScalar and ExecuteCommand wrap Run for tables, single values and
 * affected-row counts. The SELECT helpers put table, field, filter and ordering text into the SQL
 * unchanged, so only values passed to Run become parameters. HelpersNinjaTools reads openssl enc
 * salted base64 text using the shared DumpPassphrase.
 */
using System;
using System.Data;
using System.Text;
using System.Collections;
using System.Security.Cryptography;
using MySqlConnector;
using AutoprovConsts;

namespace HelpersAutoprov
{
	//database layer: the host sets ConnectionString before any call
	public class SQL2
	{
		/// <summary>
		/// Read each time Run builds a connection, so changing it affects only later calls.
		/// </summary>
		public static string ConnectionString = "";
		
		/// <summary>
		/// One column for SaveRow: Field is written into the SQL text, while Value is bound as a
		/// parameter.
		/// </summary>
		public class FieldValue
		{
			public string Field;
			public object Value;
			
			public FieldValue(string field, object value)
			{
				Field = field;
				Value = value;
			}
		}
		
		/// <summary>
		/// The member name is written straight after ORDER BY, so the names must stay valid SQL
		/// sort keywords.
		/// </summary>
		public enum OrderBY { ASC, DESC }
		
		//opens a connection, binds values as @p0, @p1... and runs the command
		private static T Run<T>(string SQL, Func<MySqlCommand, T> action, params object[] values)
		{
			using(MySqlConnection conn = new MySqlConnection(ConnectionString))
			using(MySqlCommand cmd = new MySqlCommand(SQL, conn))
			{
				// Values bind by position, so the i-th value becomes @pi and the SQL must use
				// exactly these names.
				for(int i = 0; i < values.Length; i++)
					cmd.Parameters.AddWithValue("@p" + i, values[i]);
				// The connection opens only after every parameter is bound, and it stays open just
				// while the action runs.
				conn.Open();
				return action(cmd);
			}
		}
		
		private static DataTable Fill(string SQL, params object[] values)
		{
			return Run(SQL, delegate(MySqlCommand cmd)
			{
				DataTable dtTable = new DataTable();
				// The adapter runs the command on the connection Run has already opened and copies
				// every result row into the table.
				new MySqlDataAdapter(cmd).Fill(dtTable);
				return dtTable;
			}, values);
		}
		
		public static DataTable SELECT_FROM_TABLE(string table, string filter)
		{
			// Selects every column with no ordering; an empty filter means no WHERE clause.
			return SELECT_FROM_TABLE(table, "*", "", OrderBY.ASC, filter);
		}
		
		public static DataTable SELECT_FROM_TABLE(string table, string fields, string orderBy, OrderBY order, string filter)
		{
			StringBuilder SQL = new StringBuilder(string.Format("SELECT {0} FROM {1}", fields, table));
			// A null or empty filter or orderBy skips its clause, and order is written only with
			// an orderBy; for example, orderBy "GUID" with ASC and no filter gives "SELECT * FROM
			// t ORDER BY GUID ASC".
			if((filter ?? "") != "")
				SQL.AppendFormat(" WHERE {0}", filter);
			if((orderBy ?? "") != "")
				SQL.AppendFormat(" ORDER BY {0} {1}", orderBy, order);
			return Fill(SQL.ToString());
		}
		
		//firstRow: the first of several matching rows, else a row only when exactly one matches
		public static DataRow SELECT_ROW_FROM_TABLE(string table, string filter, bool firstRow)
		{
			DataTable dtTable = SELECT_FROM_TABLE(table, filter);
			// With 2 matches, firstRow true returns the first row and false returns null; with 0
			// matches the result is always null.
			return (dtTable.Rows.Count == 1 || (firstRow && dtTable.Rows.Count > 1)) ? dtTable.Rows[0] : null;
		}
		
		public static DataRow SELECT_ROW_FROM_TABLE(string table, string keyValue, string keyField)
		{
			// Unlike the filter overload, the key value is bound as @p0, and any number of matches
			// returns the first row, or null when there is none.
			DataTable dtTable = Fill(string.Format("SELECT * FROM {0} WHERE {1}=@p0", table, keyField), keyValue);
			return dtTable.Rows.Count > 0 ? dtTable.Rows[0] : null;
		}
		
		public static object SELECT_SCALAR_FROM_TABLE(string table, string field, string filter, Type type)
		{
			object value = GetScalar(string.Format("SELECT {0} FROM {1} WHERE {2}", field, table, filter));
			// No row or a NULL value gives the type's default, such as 0 for int or null for
			// string; any other value is converted, and Convert.ChangeType throws when it cannot
			// convert.
			if(value == null || value is DBNull)
				return type.IsValueType ? Activator.CreateInstance(type) : null;
			return Convert.ChangeType(value, type);
		}
		
		public static int SELECT_COUNT_FROM_TABLE(string table, string filter)
		{
			// WHERE is always written, so the filter must not be empty; the COUNT result is
			// converted to int.
			return Convert.ToInt32(GetScalar(string.Format("SELECT COUNT(*) FROM {0} WHERE {1}", table, filter)));
		}
		
		public static object GetScalar(string SQL)
		{
			return Run(SQL, Scalar);
		}
		
		//values of the first column
		public static ArrayList GetArrayList(string SQL)
		{
			ArrayList retValue = new ArrayList();
			// An empty result gives an empty list; columns after the first are ignored.
			foreach(DataRow dr in Fill(SQL).Rows)
				retValue.Add(dr[0]);
			return retValue;
		}
		
		public static int ExecuteCommand(string SQL)
		{
			// Returns the affected-row count reported by the server.
			return Run(SQL, NonQuery);
		}
		
		//updates the row with that key, or inserts it where there is none
		public static bool SaveRow(string table, ArrayList fields, string keyField, string keyValue)
		{
			// values holds the field values at positions 0 to n-1 and the key at n, so the same
			// array serves the count query, the UPDATE and the INSERT; with two fields, for
			// example, the key is bound as @p2.
			object[] values = new object[fields.Count + 1];
			string[] names = new string[fields.Count];
			string[] places = new string[fields.Count];
			string[] sets = new string[fields.Count];
			for(int i = 0; i < fields.Count; i++)
			{
				FieldValue FV = (FieldValue)fields[i];
				values[i] = FV.Value;
				names[i] = FV.Field;
				places[i] = "@p" + i;
				sets[i] = FV.Field + "=@p" + i;
			}
			values[fields.Count] = keyValue;
			string keyFilter = string.Format("{0}=@p{1}", keyField, fields.Count);
			// Rows are counted by key first. The INSERT writes only the listed fields, so the key
			// column is stored only when the caller includes it among the fields; every value, the
			// key too, is still bound to the INSERT.
			string SQL = Convert.ToInt32(Run(string.Format("SELECT COUNT(*) FROM {0} WHERE {1}", table, keyFilter), Scalar, values)) > 0
				? string.Format("UPDATE {0} SET {1} WHERE {2}", table, string.Join(", ", sets), keyFilter)
				: string.Format("INSERT INTO {0} ({1}) VALUES ({2})", table, string.Join(", ", names), string.Join(", ", places));
			// True when the server reports at least one affected row.
			return Run(SQL, NonQuery, values) > 0;
		}
		
		private static object Scalar(MySqlCommand cmd)
		{
			return cmd.ExecuteScalar();
		}
		
		private static int NonQuery(MySqlCommand cmd)
		{
			return cmd.ExecuteNonQuery();
		}
	}
}

namespace HelpersAutoprov
{
	public class DB
	{
		/// <summary>
		/// The enum member name is the table name, so renaming a dbTables member changes which
		/// table is queried.
		/// </summary>
		public static string GetTableName(dbTables table)
		{
			return table.ToString();
		}
	}
	
	public class HelpersNinjaTools
	{
		//the host sets the passphrase of the old dumps
		public static string DumpPassphrase = "";
		
		//openssl enc -aes-256-cbc -pbkdf2 -base64: "Salted__", 8-byte salt, PBKDF2-HMAC-SHA256 (10000) giving key and IV
		public static string DecryptString(string text)
		{
			// Null, empty or whitespace text gives an empty string instead of reaching the base64
			// decoder.
			if((text ?? "").Trim() == "")
				return "";
			byte[] data = Convert.FromBase64String(text);
			// The first 8 bytes are openssl's "Salted__" marker, bytes 8 to 15 are the salt, and
			// the ciphertext starts at byte 16.
			byte[] salt = data[8..16];
			// 48 derived bytes are split into a 32-byte AES-256 key and a 16-byte IV, the same
			// split openssl uses with -pbkdf2 at 10000 SHA-256 iterations.
			byte[] keyIV = Rfc2898DeriveBytes.Pbkdf2(Encoding.UTF8.GetBytes(DumpPassphrase), salt, 10000, HashAlgorithmName.SHA256, 48);
			using(Aes aes = Aes.Create())
			{
				aes.Key = keyIV[..32];
				// DecryptCbc strips PKCS7 padding by default, so bad padding, as a wrong
				// passphrase usually causes, throws CryptographicException; the plaintext is read
				// as UTF-8.
				return Encoding.UTF8.GetString(aes.DecryptCbc(data[16..], keyIV[32..]));
			}
		}
	}
}

namespace HelpersAutoprov.XLicense
{
	//a licence's brand, handed in by the caller
	public class LicBrand
	{
		public int BrandID { get; set; }
		public string BrandName { get; set; }
		public bool Enabled { get; set; }
	}
}
