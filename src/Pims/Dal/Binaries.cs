/*
 * Stores and reads uploaded files in the binaries table through Db. SaveBinaryData writes one row
 * per call and reports a database failure in its result instead of throwing. GetBinaryData reads a
 * row back by id and returns the stored file name with the bytes, so callers can type the content
 * from the name.
 */
using System;
using System.Linq;
using Npgsql;
using Pims.Dal.MediaService;
using Renraro.Lib.Types.BasicTypes;

namespace Pims.Dal
{
	/// <summary>The binaries table: uploaded files and images.</summary>
	public class Binaries : IBinaries
	{
		private readonly string connectionString;

		public Binaries(string connectionString)
		{
			this.connectionString = connectionString;
		}

		public SaveBinaryResult SaveBinaryData(Guid binaryId, BinaryVariantState variant, byte[] data, BinaryDataType dataType, BinaryInfo info)
		{
			try
			{
				// The variant and data type are stored as their enum names, so renaming an enum
				// member changes what is written from then on.
				Db.Query(connectionString, "INSERT INTO binaries (id, variant, data_type, file_name, file_extension, modified, data) VALUES ($1, $2, $3, $4, $5, $6, $7)",
					binaryId, variant.ToString(), dataType.ToString(), info.FileName, info.FileExtension, info.ModifiedDate, data);
				return new SaveBinaryResult { CurrentState = ProgressUpdateState.Done, BinaryID = binaryId };
			}
			catch (NpgsqlException exception)
			{
				return new SaveBinaryResult { CurrentState = ProgressUpdateState.Error, Error = exception.Message };
			}
		}

		public BinaryData GetBinaryData(Guid binaryId)
		{
			// If several rows share the id, as with more than one variant, whichever row the
			// database returns first is used; no row gives null.
			return Db.Query(connectionString, "SELECT file_name, data FROM binaries WHERE id = $1", binaryId)
				.Select(r => new BinaryData { FileName = (string)r[0], Data = (byte[])r[1] }).FirstOrDefault();
		}
	}

	/// <summary>The file a binary came from.</summary>
	public class BinaryInfo
	{
		public BinaryInfo(string fileName, bool isOriginal)
		{
			FileName = fileName;
			IsOriginal = isOriginal;
		}

		public string FileName { get; }
		public bool IsOriginal { get; }
		public string FileExtension { get; set; }
		public DateTime ModifiedDate { get; set; }
	}

	/// <summary>A stored binary and the name of the file it came from.</summary>
	public class BinaryData
	{
		public string FileName { get; set; }
		public byte[] Data { get; set; }
	}

	public class SaveBinaryResult
	{
		public ProgressUpdateState CurrentState { get; set; }
		public string Error { get; set; }
		public Guid BinaryID { get; set; }
	}
}
