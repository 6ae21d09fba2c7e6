using System;
using Renraro.Lib.Types.BasicTypes;

namespace Pims.Dal.MediaService
{
	/// <summary>Stored binaries.</summary>
	public interface IBinaries
	{
		SaveBinaryResult SaveBinaryData(Guid binaryId, BinaryVariantState variant, byte[] data, BinaryDataType dataType, BinaryInfo info);

		/// <summary>The binary, or null if there is none with that id.</summary>
		BinaryData GetBinaryData(Guid binaryId);
	}
}
