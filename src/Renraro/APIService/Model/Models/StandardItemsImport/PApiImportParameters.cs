using System;

namespace Renraro.APIService.Model.Models.StandardItemsImport
{
	/// <summary>What to import: the uploaded import file, the optional asset file, and the settings.</summary>
	public class PApiImportParameters
	{
		public Guid ImportFileGuid { get; set; }
		public Guid? AssetFileGuid { get; set; }
		public PApiImportSettings Settings { get; set; }
	}

	public class PApiImportSubmittedJobResult
	{
		public int JobId { get; set; }
	}

	public class PApiImportJobStatus
	{
		public PApiImportJobStatusEnum ImportJobStatus { get; set; }
	}
}
