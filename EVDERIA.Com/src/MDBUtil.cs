/*
 * Helpers for Access databases over OLE DB: compacting a database file through the JRO COM engine,
 * reading binary fields, building parameters and running text commands. Parameters flow from
 * GetParameter to AddParameter, which sizes them with getSize, to CreateParameter, and then into
 * ExecuteQuery or ExecuteNonQuery. ExecuteNonQuery runs each command in its own transaction and
 * expands an @PARAMS placeholder into positional markers.
 */
using System;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Data;
using System.Data.OleDb;

using System.IO;
using EVDERIA.Common;

namespace EVDERIA.Com
{
	public class MDBUtil
	{
		public static void CompactAccessDB(string connectionString)
		{
			OleDbConnectionStringBuilder newds = new OleDbConnectionStringBuilder(connectionString);

			string db = newds.DataSource;
			// The file path and password are taken from the caller's connection string so the
			// compacted copy can be written with the same password.
			string pwd = newds["Jet OLEDB:Database Password"].ToString();
			CompactAccessDB(connectionString, db, pwd);
		}
		private static void CompactAccessDB(string connectionString, string MdbPath, string Password)
		{
			// The GUID name puts the temporary copy in the same folder as the database, so the
			// later File.Move only renames it.
			string TempDb = Path.Combine(Path.GetDirectoryName(MdbPath), Guid.NewGuid().ToString() + ".mdb");
			if(File.Exists(TempDb))
			{
				File.Delete(TempDb);
			}

			// Late-bound COM through the ProgID. CompactDatabase writes a compacted copy to the
			// temporary file, then the original is deleted and the copy is moved to its path. If
			// compaction throws, the original file is left in place.
			object jro = Activator.CreateInstance(Type.GetTypeFromProgID("JRO.JetEngine"));
			// The target string uses the Jet 4.0 provider, the same password and the temporary
			// file as the data source.
			object[] param = {
								 connectionString, 
								 "Provider=Microsoft.Jet.OLEDB.4.0;" + "Jet OLEDB:Database Password=" + Password + ";" + "Data Source=" + TempDb
							 };


            //Convierte la base de Datos
            jro.GetType().InvokeMember("CompactDatabase", BindingFlags.InvokeMethod, null, jro, param);
            
			//Borra la vieja base de datos
			File.Delete(MdbPath);

			//Mueve la nueva base de Datos con el nombre de la base de datos origen
			File.Move(TempDb, MdbPath);

			//Libera COM Object
			Marshal.ReleaseComObject(jro);

			jro = null;

		}

		/// <summary>
		/// Returns null for a DBNull field. Otherwise the first GetBytes call, made with a null
		/// buffer, returns the field's total length. For example, a 10-byte field gives 10, so a
		/// 10-byte array is allocated and filled by the second call.
		/// </summary>
		public static byte[] GetBytes(int fieldIndex, IDataReader dr)
		{
			byte[] bytes = null;
			IDataRecord record = (IDataRecord)dr;

			if((record[fieldIndex]) != DBNull.Value) 
			{
				long cbBytes = dr.GetBytes(fieldIndex, 0, null, 0, Int32.MaxValue);

				bytes = new byte[cbBytes];
				cbBytes = dr.GetBytes(fieldIndex, 0, bytes, 0, (int)cbBytes);
			}

			return bytes;
		}

		public static OleDbParameter CreateParameter(
			string name, System.Data.DbType type,
			int size, ParameterDirection direction,
			bool nullable, byte precision, 
			byte scale, string sourceColumn, 
			DataRowVersion sourceVersion, 
			object value)
		{
			OleDbParameter param = new OleDbParameter();
			param.ParameterName = name;
			// DateTime is mapped explicitly to OleDbType.Date. Every other type is set through
			// DbType.
			if (type == System.Data.DbType.DateTime)
			{
				param.OleDbType = OleDbType.Date;
			}
			else
			{
				param.DbType =  type;
			}
			
			param.Size = size;
			param.Direction = direction;
			param.IsNullable = nullable;
			param.Precision = precision;
			param.Scale = scale;
			param.SourceColumn = sourceColumn;
			param.SourceVersion = sourceVersion;
			// A null value is stored as DBNull so the provider sends a database NULL.
			param.Value = value == null ? System.DBNull.Value : value;

			return param;
		}


		/// <summary>
		/// For example, null or DBNull gives 4, the string "abc" gives 3*4+1=13, a decimal gives 64
		/// and a DateTime gives 32. DbType.Binary requires a byte[] value or the cast throws.
		/// </summary>
		public static int getSize(object Value, System.Data.DbType dbType)
		{
			if (Value == null || Value == DBNull.Value)
				return 4;

			if (dbType == DbType.Binary)
				return ((byte[])Value).Length;
			if (dbType == DbType.String)
				return (Value.ToString().Length * 4) + 1;
			if (Value is byte[])
				return ((byte[])Value).Length;
			if (Value is System.Int32)
				return 4;
			if (Value is System.Decimal || Value is System.Single)
				return 64;

			//Para fechas, Double, Bit y otros
			return 32;
		}

		/// <summary>
		/// Fixes nullable to false and precision and scale to 0.
		/// </summary>
		public static OleDbParameter AddParameter(
			string name, System.Data.DbType DbType,
			ParameterDirection direction, 
			string sourceColumn, 
			DataRowVersion sourceVersion, object value)
		{
			int size = getSize(value, DbType);

			return CreateParameter(
				name, DbType,
				size, direction,
				false, 0, 0,
				sourceColumn, sourceVersion, value);
		}
		
		public static OleDbParameter GetParameter(string name, object value, System.Data.DbType DbType)
		{
			return MDBUtil.AddParameter(name, DbType, ParameterDirection.Input, string.Empty, DataRowVersion.Default, value);
		}

		/// <summary>
		/// With CommandBehavior.CloseConnection, closing the returned reader also closes conn, so
		/// the caller owns the reader. Parameters are positional and are added in array order.
		/// </summary>
		public static IDataReader ExecuteQuery(string sql, OleDbConnection conn, params OleDbParameter[] parameters)
		{
			IDbCommand cmd = conn.CreateCommand();
			cmd.Connection = conn;
			cmd.CommandType = CommandType.Text;
			cmd.CommandText = sql;

			if (parameters != null)
			{
				for(int i = 0; i < parameters.Length; i++)
				{
					cmd.Parameters.Add(parameters[i]);
				}
			}
			
			cmd.Prepare();
			return cmd.ExecuteReader(CommandBehavior.CloseConnection);
		}

		public static int ExecuteNonQuery(string sql, OleDbConnection conn, params OleDbParameter[] parameters)
		{
			string _params = "";

			IDbCommand cmd = conn.CreateCommand();
			// The connection must already be open for the transaction to start.
			IDbTransaction tran = conn.BeginTransaction();
			cmd.Connection = conn;
			cmd.Transaction = tran;
			cmd.CommandType = CommandType.Text;
			
			if (parameters != null)
			{
				for(int i = 0; i < parameters.Length; i++)
				{
					cmd.Parameters.Add(parameters[i]);
					if (i == 0)
					{
						_params += ("?");
					}
					else
					{
						_params += ",?";
					}
				}
			}

			// With three parameters, @PARAMS becomes "?,?,?". With none, it becomes an empty
			// string.
			sql = sql.Replace("@PARAMS", _params);
			cmd.CommandText = sql;

			int retsql;
			try
			{
				cmd.Prepare();
				retsql = cmd.ExecuteNonQuery();
				tran.Commit();
			}
			catch
			{
				// The transaction is rolled back and the original exception is rethrown. The
				// finally block disposes the transaction on both paths.
				tran.Rollback();
				throw;
			}
			finally
			{
				tran.Dispose();
			}

			return retsql;
		}

		/// <summary>
		/// Turns null into DBNull.Value and returns any other value unchanged.
		/// </summary>
		public static object GetDBValue(object parameter)
		{
            if (parameter == null)
            {
                return DBNull.Value;
            }

            return parameter;
		}
	}
}
