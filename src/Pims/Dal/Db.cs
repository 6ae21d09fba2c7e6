/*
 * Each call opens its own connection and disposes it before returning. Every result row is read
 * into memory first, so callers get plain arrays and hold no open reader. Scalar is built on
 * Query.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Npgsql;

namespace Pims.Dal
{
	/// <summary>Runs SQL on PostgreSQL with the values as positional parameters ($1, $2, ...).</summary>
	public static class Db
	{
		public static List<object[]> Query(string connectionString, string sql, params object[] values)
		{
			using (var connection = new NpgsqlConnection(connectionString))
			{
				connection.Open();
				using (var command = new NpgsqlCommand(sql, connection))
				{
					foreach (object value in values)
					{
						// Unnamed parameters bind by position to $1, $2 and so on in the order
						// given; null is sent as DBNull, that is SQL NULL.
						command.Parameters.Add(new NpgsqlParameter { Value = value ?? DBNull.Value });
					}
					using (var reader = command.ExecuteReader())
					{
						var rows = new List<object[]>();
						while (reader.Read())
						{
							var row = new object[reader.FieldCount];
							reader.GetValues(row);
							// DBNull turns back into null, so callers can use ?? and casts to
							// reference types.
							rows.Add(row.Select(v => v == DBNull.Value ? null : v).ToArray());
						}
						return rows;
					}
				}
			}
		}

		/// <summary>The first column of the first row, or null.</summary>
		public static object Scalar(string connectionString, string sql, params object[] values)
		{
			return Query(connectionString, sql, values).FirstOrDefault()?[0];
		}
	}
}
