/*
 * Converts import settings and job states between the API model and the internal import model.
 * CreateImportSettingsFromApiImportSettings builds an ImportStandardItemsSettings from a
 * PApiImportSettings. Each nullable API enum goes through a ConvertFromApiSetting overload, which
 * the compiler picks from the argument's type. Those overloads map members of the same name, keep
 * null as null, and throw on any value outside their listed cases.
 * JobStatusToApiImportJobStatusEnum maps the other way, for reporting job progress, and folds two
 * internal states into one.
 */
using System;
using Renraro.APIService.Model;
using Renraro.Model;
using Renraro.Model.ImporterCommon;
using Renraro.Model.ImporterStandardItems;

namespace Renraro.APIService.Controllers
{
    public static class ApiConvert
    {
        /// <summary>
        /// apiSettings is read without a null check, so a null argument throws
        /// NullReferenceException at its first property. The API does not expose the caller and
        /// admin profile ids, import mappings, ambiguous selectable value handling, binary
        /// retrieval and existing-binary handling, or existing selectable value reading, so all of
        /// these are passed as null. BaseFeatureName and CommandTimeout are copied as given, and
        /// KeyColumnName is wrapped in a KeyColumnName object.
        /// </summary>
        public static IImportStandardItemsSettings CreateImportSettingsFromApiImportSettings(PApiImportSettings apiSettings)
        {
            // The unnamed second argument compiles after a named one only because baseFeatureName
            // sits in its own parameter position; moving the named arguments around it would break
            // the call.
            return new ImportStandardItemsSettings(
                    baseFeatureName: apiSettings.BaseFeatureName,
                    new KeyColumnName(apiSettings.KeyColumnName),
                    callerUserProfileItemId: null,
                    adminUserProfileItemId: null,
                    importMappings: null,
                    commandTimeout: apiSettings.CommandTimeout,
                    newItemHandling: ConvertFromApiSetting(apiSettings.NewItemHandling),
                    emptyCellHandling: ConvertFromApiSetting(apiSettings.EmptyCellHandling),
                    multiValueHandling: ConvertFromApiSetting(apiSettings.MultiValueHandling),
                    unknownSelectableValueHandling: ConvertFromApiSetting(apiSettings.UnknownSelectableValueHandling),
                    ambiguousSelectableValueHandling: null,
                    validationViolationHandling: ConvertFromApiSetting(apiSettings.ValidationViolationHandling),
                    binaryCantRetrieveHandling: null,
                    alreadyExistingBinariesHandling: null,
                    emptyDataTableHandling: ConvertFromApiSetting(apiSettings.EmptyDataTableHandling),
                    readExistingSelectableValuesHandling: null,
                    operatingMode: ConvertFromApiSetting(apiSettings.OperatingMode),
                    dateFormat: ConvertFromApiSetting(apiSettings.DateFormat),
                    numberFormat: ConvertFromApiSetting(apiSettings.NumberFormat)
                    );
        }

        /// <summary>
        /// Null means the setting was left unset and stays null. Each remaining case pairs members
        /// of the same name. A value with no case falls to default: for example,
        /// (PApiNewItemHandling)99 throws "Unknown PApiNewItemHandling '99'". If a member is added
        /// to an API enum without a matching case in its overload, every request using that member
        /// fails here.
        /// </summary>
        private static NewItemHandling? ConvertFromApiSetting(PApiNewItemHandling? apiSetting)
        {
            switch (apiSetting)
            {
                case null:
                    return null;
                case PApiNewItemHandling.DoAllowNewItemCreation:
                    return NewItemHandling.DoAllowNewItemCreation;
                case PApiNewItemHandling.DontAllowNewItemCreation:
                    return NewItemHandling.DontAllowNewItemCreation;
                case PApiNewItemHandling.AskIfToAllowNewItemCreation:
                    return NewItemHandling.AskIfToAllowNewItemCreation;
                default:
                    // The nullable is boxed to Enum for the helper. Null has already returned, so
                    // the message shows the member name or, for an undefined value, its number.
                    throw new Exception("Unknown PApiNewItemHandling '" + toDisplayStringWithNull(apiSetting) + "'");
            }
        }

        /// <summary>
        /// Two API members are accepted, ignoring the cell value or treating empty cells as empty
        /// values; anything else throws.
        /// </summary>
        private static EmptyCellHandling? ConvertFromApiSetting(PApiEmptyCellHandling? apiSetting)
        {
            switch (apiSetting)
            {
                case null:
                    return null;
                case PApiEmptyCellHandling.IgnoreCellValue:
                    return EmptyCellHandling.IgnoreCellValue;
                case PApiEmptyCellHandling.TreatEmptyCellsAsEmptyCmsValues:
                    return EmptyCellHandling.TreatEmptyCellsAsEmptyCmsValues;
                default:
                    throw new Exception("Unknown PApiEmptyCellHandling '" + toDisplayStringWithNull(apiSetting) + "'");
            }
        }

        /// <summary>
        /// Two API members are accepted; the choice between skipping unknown values and clearing
        /// before importing known ones passes through unchanged.
        /// </summary>
        private static MultiValueHandling? ConvertFromApiSetting(PApiMultiValueHandling? apiSetting)
        {
            switch (apiSetting)
            {
                case null:
                    return null;
                case PApiMultiValueHandling.SkipUnknownValues:
                    return MultiValueHandling.SkipUnknownValues;
                case PApiMultiValueHandling.ClearAndImportKnownValues:
                    return MultiValueHandling.ClearAndImportKnownValues;
                default:
                    throw new Exception("Unknown PApiMultiValueHandling '" + toDisplayStringWithNull(apiSetting) + "'");
            }
        }

        /// <summary>
        /// Three API members are accepted: orphan the value, skip the row, or add a new value list
        /// value.
        /// </summary>
        private static UnknownSelectableValueHandling? ConvertFromApiSetting(PApiUnknownSelectableValueHandling? apiSetting)
        {
            switch (apiSetting)
            {
                case null:
                    return null;
                case PApiUnknownSelectableValueHandling.OrphanTheObjectValue:
                    return UnknownSelectableValueHandling.OrphanTheObjectValue;
                case PApiUnknownSelectableValueHandling.SkipRow:
                    return UnknownSelectableValueHandling.SkipRow;
                case PApiUnknownSelectableValueHandling.AddNewValueListValue:
                    return UnknownSelectableValueHandling.AddNewValueListValue;
                default:
                    throw new Exception("Unknown PApiUnknownSelectableValueHandling '" + toDisplayStringWithNull(apiSetting) + "'");
            }
        }

        /// <summary>
        /// Three API members are accepted. The underscore-joined names are carried over exactly, so
        /// renaming a member on either side breaks this mapping.
        /// </summary>
        private static ValidationViolationHandling? ConvertFromApiSetting(PApiValidationViolationHandling? apiSetting)
        {
            switch (apiSetting)
            {
                case null:
                    return null;
                case PApiValidationViolationHandling.Create_Overwrite_AnyItem:
                    return ValidationViolationHandling.Create_Overwrite_AnyItem;
                case PApiValidationViolationHandling.Create_Overwrite_OnlyCleanItem:
                    return ValidationViolationHandling.Create_Overwrite_OnlyCleanItem;
                case PApiValidationViolationHandling.DontSave_Save_OnlyCleanItem:
                    return ValidationViolationHandling.DontSave_Save_OnlyCleanItem;
                default:
                    throw new Exception("Unknown PApiValidationViolationHandling '" + toDisplayStringWithNull(apiSetting) + "'");
            }
        }

        /// <summary>
        /// Three API members are accepted, including the longest reuse variant, which also adds or
        /// changes rows and enforces primary value uniqueness.
        /// </summary>
        private static EmptyDataTableHandling? ConvertFromApiSetting(PApiEmptyDataTableHandling? apiSetting)
        {
            switch (apiSetting)
            {
                case null:
                    return null;
                case PApiEmptyDataTableHandling.OrphanTableContent:
                    return EmptyDataTableHandling.OrphanTableContent;
                case PApiEmptyDataTableHandling.ReUseExistingRows:
                    return EmptyDataTableHandling.ReUseExistingRows;
                case PApiEmptyDataTableHandling.ReUseExistingRows_AddChangeNewRows_EnsurePrimaryValueUniqueness:
                    return EmptyDataTableHandling.ReUseExistingRows_AddChangeNewRows_EnsurePrimaryValueUniqueness;
                default:
                    throw new Exception("Unknown PApiEmptyDataTableHandling '" + toDisplayStringWithNull(apiSetting) + "'");
            }
        }

        /// <summary>
        /// Four operating modes are accepted. The mapping only carries the mode across; how Preview
        /// or the reuse and undo variants behave is left to the importer.
        /// </summary>
        private static OperatingMode? ConvertFromApiSetting(PApiOperatingMode? apiSetting)
        {
            switch (apiSetting)
            {
                case null:
                    return null;
                case PApiOperatingMode.Import:
                    return OperatingMode.Import;
                case PApiOperatingMode.Preview:
                    return OperatingMode.Preview;
                case PApiOperatingMode.ImportWithEachRowReused:
                    return OperatingMode.ImportWithEachRowReused;
                case PApiOperatingMode.ImportWithEachChangeUndone:
                    return OperatingMode.ImportWithEachChangeUndone;
                default:
                    throw new Exception("Unknown PApiOperatingMode '" + toDisplayStringWithNull(apiSetting) + "'");
            }
        }

        /// <summary>
        /// Nine date formats map one to one, from ExactSetting through the year-first, day-first
        /// and month-first patterns. Any other value throws.
        /// </summary>
        private static ImportDateFormat? ConvertFromApiSetting(PApiImportDateFormat? apiSetting)
        {
            switch (apiSetting)
            {
                case null:
                    return null;
                case PApiImportDateFormat.ExactSetting:
                    return ImportDateFormat.ExactSetting;
                case PApiImportDateFormat.ymd_or_y_m_d_or_y_mm_d_or_y_mm_dd:
                    return ImportDateFormat.ymd_or_y_m_d_or_y_mm_d_or_y_mm_dd;
                case PApiImportDateFormat.ymd:
                    return ImportDateFormat.ymd;
                case PApiImportDateFormat.yyyymmdd:
                    return ImportDateFormat.yyyymmdd;
                case PApiImportDateFormat.dmy_or_d_m_y_or_d_mm_y_or_dd_mm_y:
                    return ImportDateFormat.dmy_or_d_m_y_or_d_mm_y_or_dd_mm_y;
                case PApiImportDateFormat.dmy:
                    return ImportDateFormat.dmy;
                case PApiImportDateFormat.ddmmyyyy:
                    return ImportDateFormat.ddmmyyyy;
                case PApiImportDateFormat.mdy_or_d_m_y_or_m_dd_y_or_mm_dd_y:
                    return ImportDateFormat.mdy_or_d_m_y_or_m_dd_y_or_mm_dd_y;
                case PApiImportDateFormat.mmddyyyy:
                    return ImportDateFormat.mmddyyyy;
                default:
                    throw new Exception("Unknown PApiImportDateFormat '" + toDisplayStringWithNull(apiSetting) + "'");
            }
        }

        /// <summary>
        /// Unlike the enum overloads, this takes a reference type: null gives null, and anything
        /// else becomes a NumberFormatParams built from the decimal separator and then the group
        /// separator.
        /// </summary>
        private static NumberFormatParams ConvertFromApiSetting(PApiNumberFormat numberFormat)
        {
            if (numberFormat == null)
            {
                return null;
            }

            return new NumberFormatParams(numberFormat.DecimalSeparator, numberFormat.GroupSeparator);
        }

        /// <summary>
        /// Takes Enum so one helper serves every overload, since a boxed nullable enum arrives
        /// either as null or as the enum value itself. Returns "&lt;null&gt;" for null; otherwise
        /// Enum.ToString gives the member name, or the number when no member matches.
        /// </summary>
        private static string toDisplayStringWithNull(Enum @enum)
        {
            if (@enum == null)
            {
                return "<null>";
            }

            return @enum.ToString();
        }

        /// <summary>
        /// Created and Queued both report as Queueing, so a client cannot tell them apart. The
        /// other five states, Starting through Failed, map by name.
        /// </summary>
        public static PApiImportJobStatusEnum JobStatusToApiImportJobStatusEnum(JobStatus jobStatus)
        {
            switch (jobStatus)
            {
                case JobStatus.Created: return PApiImportJobStatusEnum.Queueing;
                case JobStatus.Queued: return PApiImportJobStatusEnum.Queueing;
                case JobStatus.Starting: return PApiImportJobStatusEnum.Starting;
                case JobStatus.Executing: return PApiImportJobStatusEnum.Executing;
                case JobStatus.Finishing: return PApiImportJobStatusEnum.Finishing;
                case JobStatus.Finished: return PApiImportJobStatusEnum.Finished;
                case JobStatus.Failed: return PApiImportJobStatusEnum.Failed;
                default:
                    {
                        // nameof keeps the type name in the message in step with the enum; for
                        // example, an undefined JobStatus value of 42 throws "Unknown JobStatus
                        // '42'".
                        throw new Exception(string.Format("Unknown {0} '{1}'", nameof(JobStatus), jobStatus));
                    }
            }
        }
    }
}
