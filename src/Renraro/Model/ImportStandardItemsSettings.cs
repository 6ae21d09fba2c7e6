/*
 * Holds the job states and the choices an import can take: one enum per setting, the number
 * separators, the key column, and the settings object that gathers them. The constructor copies
 * each argument into a get-only property and reduces the key column to its name. JobFactory
 * serializes these settings into a job's parameters with a StringEnumConverter, so each enum value
 * is stored by its member name. Renaming a member therefore changes what stored jobs contain,
 * while reordering members does not. The tests expect JobStatus Created and Queued to show to API
 * callers as the single state Queueing.
 */
using Renraro.Model.ImporterCommon;

namespace Renraro.Model
{
	/// <summary>The states of a job of the application server.</summary>
	public enum JobStatus { Created, Queued, Starting, Executing, Finishing, Finished, Failed }
}

namespace Renraro.Model.ImporterCommon
{
	public enum NewItemHandling { DoAllowNewItemCreation, DontAllowNewItemCreation, AskIfToAllowNewItemCreation }

	public enum EmptyCellHandling { IgnoreCellValue, TreatEmptyCellsAsEmptyCmsValues }

	public enum MultiValueHandling { SkipUnknownValues, ClearAndImportKnownValues }

	public enum UnknownSelectableValueHandling { OrphanTheObjectValue, SkipRow, AddNewValueListValue }

	public enum ValidationViolationHandling { Create_Overwrite_AnyItem, Create_Overwrite_OnlyCleanItem, DontSave_Save_OnlyCleanItem }

	public enum EmptyDataTableHandling { OrphanTableContent, ReUseExistingRows, ReUseExistingRows_AddChangeNewRows_EnsurePrimaryValueUniqueness }

	public enum OperatingMode { Import, Preview, ImportWithEachRowReused, ImportWithEachChangeUndone }

	/// <summary>
	/// The import test sends "mmddyyyy" and expects the member of that same name, which the stored
	/// job parameters then carry as text.
	/// </summary>
	public enum ImportDateFormat { ExactSetting, ymd_or_y_m_d_or_y_mm_d_or_y_mm_dd, ymd, yyyymmdd, dmy_or_d_m_y_or_d_mm_y_or_dd_mm_y, dmy, ddmmyyyy, mdy_or_d_m_y_or_m_dd_y_or_mm_dd_y, mmddyyyy }

	/// <summary>The separators of numbers in the import file.</summary>
	public class NumberFormatParams
	{
		/// <summary>
		/// Separators are plain strings, so null or a multi-character separator is kept as given,
		/// with no check here.
		/// </summary>
		public NumberFormatParams(string decimalSeparator, string groupSeparator)
		{
			DecimalSeparator = decimalSeparator;
			GroupSeparator = groupSeparator;
		}

		public string DecimalSeparator { get; }
		public string GroupSeparator { get; }
	}
}

namespace Renraro.Model.ImporterStandardItems
{
	/// <summary>The column of the import file that identifies existing items.</summary>
	public class KeyColumnName
	{
		public KeyColumnName(string name)
		{
			Name = name;
		}

		public string Name { get; }
	}

	/// <summary>The settings of a standard items import, as the importer takes them.</summary>
	public interface IImportStandardItemsSettings
	{
	}

	/// <summary>The importer's settings; null values leave its defaults, and so the API sends no profiles or mappings.</summary>
	public class ImportStandardItemsSettings : IImportStandardItemsSettings
	{
		/// <summary>
		/// Takes nineteen arguments in the order of the properties below. Through ApiConvert, a
		/// request with no number format leaves numberFormat null.
		/// </summary>
		public ImportStandardItemsSettings(string baseFeatureName, KeyColumnName keyColumnName, int? callerUserProfileItemId, int? adminUserProfileItemId,
			object importMappings, int? commandTimeout, NewItemHandling? newItemHandling, EmptyCellHandling? emptyCellHandling,
			MultiValueHandling? multiValueHandling, UnknownSelectableValueHandling? unknownSelectableValueHandling, object ambiguousSelectableValueHandling,
			ValidationViolationHandling? validationViolationHandling, object binaryCantRetrieveHandling, object alreadyExistingBinariesHandling,
			EmptyDataTableHandling? emptyDataTableHandling, object readExistingSelectableValuesHandling, OperatingMode? operatingMode,
			ImportDateFormat? dateFormat, NumberFormatParams numberFormat)
		{
			BaseFeatureName = baseFeatureName;
			// keyColumnName must not be null, since its Name is read here. Only the string is
			// kept, so the serialized job holds KeyColumnName as a plain string.
			KeyColumnName = keyColumnName.Name;
			CallerUserProfileItemId = callerUserProfileItemId;
			AdminUserProfileItemId = adminUserProfileItemId;
			ImportMappings = importMappings;
			CommandTimeout = commandTimeout;
			NewItemHandling = newItemHandling;
			EmptyCellHandling = emptyCellHandling;
			MultiValueHandling = multiValueHandling;
			UnknownSelectableValueHandling = unknownSelectableValueHandling;
			AmbiguousSelectableValueHandling = ambiguousSelectableValueHandling;
			ValidationViolationHandling = validationViolationHandling;
			BinaryCantRetrieveHandling = binaryCantRetrieveHandling;
			AlreadyExistingBinariesHandling = alreadyExistingBinariesHandling;
			EmptyDataTableHandling = emptyDataTableHandling;
			ReadExistingSelectableValuesHandling = readExistingSelectableValuesHandling;
			OperatingMode = operatingMode;
			DateFormat = dateFormat;
			NumberFormat = numberFormat;
		}

		public string BaseFeatureName { get; }
		public string KeyColumnName { get; }
		public int? CallerUserProfileItemId { get; }
		public int? AdminUserProfileItemId { get; }
		/// <summary>
		/// This and the other object-typed settings are serialized as whatever object was passed,
		/// with no type check.
		/// </summary>
		public object ImportMappings { get; }
		public int? CommandTimeout { get; }
		public NewItemHandling? NewItemHandling { get; }
		public EmptyCellHandling? EmptyCellHandling { get; }
		public MultiValueHandling? MultiValueHandling { get; }
		public UnknownSelectableValueHandling? UnknownSelectableValueHandling { get; }
		public object AmbiguousSelectableValueHandling { get; }
		public ValidationViolationHandling? ValidationViolationHandling { get; }
		public object BinaryCantRetrieveHandling { get; }
		public object AlreadyExistingBinariesHandling { get; }
		public EmptyDataTableHandling? EmptyDataTableHandling { get; }
		public object ReadExistingSelectableValuesHandling { get; }
		public OperatingMode? OperatingMode { get; }
		public ImportDateFormat? DateFormat { get; }
		public NumberFormatParams NumberFormat { get; }
	}
}
