using System;

namespace Renraro.APIService.Model
{
	/// <summary>How an import treats the rows of the import file; unset values leave the importer's defaults.</summary>
	public class PApiImportSettings
	{
		/// <summary>The feature (kind) of the items imported.</summary>
		public string BaseFeatureName { get; set; }
		/// <summary>The column that identifies existing items.</summary>
		public string KeyColumnName { get; set; }
		public int? CommandTimeout { get; set; }
		public PApiNewItemHandling? NewItemHandling { get; set; }
		public PApiEmptyCellHandling? EmptyCellHandling { get; set; }
		public PApiMultiValueHandling? MultiValueHandling { get; set; }
		public PApiUnknownSelectableValueHandling? UnknownSelectableValueHandling { get; set; }
		public PApiValidationViolationHandling? ValidationViolationHandling { get; set; }
		public PApiEmptyDataTableHandling? EmptyDataTableHandling { get; set; }
		public PApiOperatingMode? OperatingMode { get; set; }
		public PApiImportDateFormat? DateFormat { get; set; }
		public PApiNumberFormat NumberFormat { get; set; }
	}

	public enum PApiNewItemHandling { DoAllowNewItemCreation, DontAllowNewItemCreation, AskIfToAllowNewItemCreation }

	public enum PApiEmptyCellHandling { IgnoreCellValue, TreatEmptyCellsAsEmptyCmsValues }

	public enum PApiMultiValueHandling { SkipUnknownValues, ClearAndImportKnownValues }

	public enum PApiUnknownSelectableValueHandling { OrphanTheObjectValue, SkipRow, AddNewValueListValue }

	public enum PApiValidationViolationHandling { Create_Overwrite_AnyItem, Create_Overwrite_OnlyCleanItem, DontSave_Save_OnlyCleanItem }

	public enum PApiEmptyDataTableHandling { OrphanTableContent, ReUseExistingRows, ReUseExistingRows_AddChangeNewRows_EnsurePrimaryValueUniqueness }

	public enum PApiOperatingMode { Import, Preview, ImportWithEachRowReused, ImportWithEachChangeUndone }

	public enum PApiImportDateFormat { ExactSetting, ymd_or_y_m_d_or_y_mm_d_or_y_mm_dd, ymd, yyyymmdd, dmy_or_d_m_y_or_d_mm_y_or_dd_mm_y, dmy, ddmmyyyy, mdy_or_d_m_y_or_m_dd_y_or_mm_dd_y, mmddyyyy }

	/// <summary>The separators of numbers in the import file.</summary>
	public class PApiNumberFormat
	{
		public string DecimalSeparator { get; set; }
		public string GroupSeparator { get; set; }
	}

	/// <summary>The state of an import job as the API reports it.</summary>
	public enum PApiImportJobStatusEnum { Queueing, Starting, Executing, Finishing, Finished, Failed }

	/// <summary>An uploaded file.</summary>
	public class PApiBinary
	{
		public Guid BinaryId { get; set; }
		public string FileName { get; set; }
		public long FileSize { get; set; }
	}
}
