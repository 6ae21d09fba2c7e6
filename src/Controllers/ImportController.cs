using System;
using System.IO;
using System.Web.Http;
using System.Web;
using System.Net.Http;
using Renraro.Api;
using Renraro.APIService.Model.Models.StandardItemsImport;
using Renraro.Jobs;
using Pims;
using Pims.Dal;
using Pims.Dal.JobsHelper;
using Renraro.Authentication;
using Pims.Web.Authentication;
using Renraro.Lib.Exceptions;
using Renraro.Model.ImporterStandardItems;
using Renraro.Data;
using Renraro.Lib.Types.BasicTypes;
using Renraro.Utils;
using Renraro.IO;
using Renraro.Web;
using Renraro.APIService.Model;
using NSwag.Annotations;
using BinaryInfo = Pims.Dal.BinaryInfo;

namespace Renraro.APIService.Controllers
{
	/// <summary>Controller that handles import of items</summary>
	public class ImportController : BaseController
	{
		/// <summary>Uploads an Import file</summary>
		/// <remarks>
		/// The import file must be an Excel file in the format of any of the import templates available in Renraro.
		/// </remarks>
		/// <returns>
		/// <see cref="PApiBinary">The Identifiers for the import file</see>
		/// </returns>
		[RenraroApiAuthentication]
		[HttpPost]
		[Route("import/upload-import-file")]
		[OpenApiBodyParameter("multipart/form-data")]
		public PApiBinary UploadImportFile()
		{
			return uploadMultiPartFormDataToPefion(ImportFileKind.ImportFile);
		}

		/// <summary>Uploads an asset file</summary>
		/// <remarks>
		/// The supplied file must contain images to attach when importing from the supplied import file.
		/// 
		/// The asset file must be zip-file
		/// </remarks>
		/// <returns>
		/// <see cref="PApiBinary">
		/// If successful, information about the uploaded asset file.
		/// </see>
		/// </returns>
		[RenraroApiAuthentication]
		[HttpPost]
		[Route("import/upload-asset-file")]
		[OpenApiBodyParameter("multipart/form-data")]
		public PApiBinary UploadAssetFile()
		{
			return uploadMultiPartFormDataToPefion(ImportFileKind.AssetFile);
		}

		/// <summary>Starts an import job</summary>
		/// <param name="importParameters">The parameters determining how the import will work</param>
		/// <returns>
		/// <see cref="PApiImportSubmittedJobResult">
		/// Information about the submitted job.
		/// Use the contained <see cref="PApiImportSubmittedJobResult.JobId"/> with <see cref="GetImportJobStatus"/> to check the status of the import job. 
		/// </see>
		/// </returns>
		[RenraroApiAuthentication]
		[HttpPost]
		[Route("import")]
		public PApiImportSubmittedJobResult Import([FromBody] PApiImportParameters importParameters)
		{
			var sesInfo = CreateSesInfo();

			// Check parameters
			var userId = sesInfo.CommonUserInfo.UserId;
			var connectionString = ConnectionStringSettings.DatabaseConnectionString;
			throwIfParametersDoNotValidate(importParameters);
			// The application server must be alive to run the job, so the import is refused before
			// anything is persisted.
			throwIfApplicationServerIsNotRunning(userId, connectionString);

			var importSettings = ApiConvert.CreateImportSettingsFromApiImportSettings(importParameters.Settings);
			// The job is built only after validation and the server check pass, so a rejected
			// request never creates a job.
			var job = JobFactory.CreateRenraroStandardItemsImportJob(userId, importParameters.ImportFileGuid, importParameters.AssetFileGuid, importSettings);

			var jobs = new Pims.Dal.Jobs(connectionString);
			var jobOperations = new Pims.Dal.JobOperations(connectionString);
			JobsDALClientHelper.CreateAndPersistJobAndJobOperation(job, jobs, jobOperations, userId, sesInfo);

			// The id is read only after the job has been persisted.
			return new PApiImportSubmittedJobResult { JobId = job.Id.Value };
		}

		/// <summary>Retrieves the status of the specified job</summary>
		/// <param name="jobId">The id of the job to retrieve</param>
		/// <returns>
		/// <see cref="PApiImportJobStatus">
		/// if the specified job id identifies a import job, otherwise throws an exception.
		/// </see>
		/// </returns>
		/// <exception cref="ArgumentException">If <see cref="jobId"/> is not a positive number</exception>
		/// <exception cref="Renraro.Lib.Exceptions.NotFoundException">If no job exist with the supplied <see cref="jobId"/></exception>
		[RenraroApiAuthentication]
		[HttpGet]
		[Route("import/job-status/{jobid}")]
		public PApiImportJobStatus GetImportJobStatus(int jobId)
		{
			throwIfJobIdNotPositive(jobId);
			var job = getJobById(jobId);
			return new PApiImportJobStatus {
				ImportJobStatus = ApiConvert.JobStatusToApiImportJobStatusEnum(job.Status)
			};
		}

		#region Privates

		/// <summary>Gets a job from database</summary>
		/// <param name="jobId">The id of the job to get</param>
		/// <returns>The found job</returns>
		/// <exception cref="Renraro.Lib.Exceptions.NotFoundException">If no job exist with the supplied <see cref="jobId"/></exception>
		private Job getJobById(int jobId)
		{
			throwIfJobIdNotPositive(jobId);
			var connectionString = ConnectionStringSettings.DatabaseConnectionString;
			try
			{
				return JobsDALClientHelper.GetJobById(new Pims.Dal.Jobs(connectionString), jobId);
			}
			catch (JobWithIdNotFoundException noJobWithIdException)
			{
				// The missing-job error becomes a NotFoundException that keeps the original
				// message.
				throw new NotFoundException(noJobWithIdException.Message);
			}
		}


		/// <summary>Uploads first part of MimeMultipartFormData to Renraro</summary>
		/// <param name="importFileKind">Enumeration identifying what kind of file this is</param>
		/// <returns>The <see cref="PApiBinary"/> describing the uploaded file</returns>
		private PApiBinary uploadMultiPartFormDataToPefion(ImportFileKind importFileKind)
		{
			throwIfNotMultiPartFormData();
			// Only the first file in the form is used, and any further files are ignored.
			var fileStream = HttpContext.Current.Request.Files[0].InputStream;
			var fileName = HttpContext.Current.Request.Files[0].FileName;
			// Check input before uploading
			throwIfStreamIsNotSupported(importFileKind, fileStream);
			return uploadFileToRenraro(fileName, fileStream, BinaryDataType.File);
		}

		/// <summary>Uploads a file stream to Renraro</summary>
		/// <param name="fileName">The file name the file shull have</param>
		/// <param name="fileStream">The file stream to save</param>
		/// <param name="binaryDataType">The type of the data</param>
		/// <returns>The resulting <see cref="PApiBinary"/></returns>
		private PApiBinary uploadFileToRenraro(string fileName, Stream fileStream, BinaryDataType binaryDataType)
		{
			var sesInfo = CreateSesInfo();
			// For example, "items.xlsx" gives the extension "xlsx", and a name without an
			// extension gives an empty string.
			BinaryInfo binaryInfo = new BinaryInfo(fileName, true)
			{
				FileExtension = Path.GetExtension(fileName).TrimStart('.'),
				ModifiedDate = DateTime.Now
			};
			// The type checks received this same stream and may have moved its position. Rewinding
			// makes sure the whole file is read and stored.
			fileStream.Seek(0, SeekOrigin.Begin);
			var fileData = fileStream.GetBinaryData();
			// Every upload gets a new binary id, so uploading the same file twice stores two
			// separate binaries.
			var saveResult = sesInfo.DAL.Binaries.SaveBinaryData(Guid.NewGuid(),
			                                                     BinaryVariantState.Original,
			                                                     fileData,
			                                                     binaryDataType,
			                                                     binaryInfo);
			// A save that reports an error state becomes an exception, so callers never receive an
			// id for a failed save.
			if (saveResult.CurrentState == ProgressUpdateState.Error)
			{
				throw new Exception(saveResult.Error);
			}
			return new PApiBinary { BinaryId = saveResult.BinaryID, FileName = fileName, FileSize = fileData.Length };
		}

		private static void throwIfJobIdNotPositive(int jobId)
		{
			if (jobId <= 0)
			{
				throw new ArgumentException("Supplied JobId must be a number greater than 0");
			}
		}

		private static void throwIfStreamIsNotSupported(ImportFileKind importFileKind, Stream stream)
		{
			// Each kind has exactly one accepted format. A kind added to the enum without a case
			// here is rejected at runtime.
			switch (importFileKind)
			{
					case ImportFileKind.ImportFile:
						throwIfNotExcelFile(stream);
						break;
					case ImportFileKind.AssetFile:
						throwIfNotZipFile(stream);
						break;
					default:
						throw new Exception($"Unknown {nameof(ImportFileKind)} '{importFileKind}'");
			}
		}

		private void throwIfNotMultiPartFormData()
		{
			if (!Request.Content.IsMimeMultipartContent())
			{
				throw new UnsupportedMediaTypeException("Content must be Multi Part Form Data");
			}
		}

		private void throwIfParametersDoNotValidate(PApiImportParameters importParameters)
		{
			// Only the import file id is required. The asset file id is not checked, so it may be
			// the empty guid.
			if (importParameters == null || importParameters.ImportFileGuid == Guid.Empty)
			{
				throw new ArgumentException("Import File BinaryId may not be the empty guid");
			}
			var settings = importParameters.Settings;
			if (settings == null)
			{
				throw new ArgumentException("No Import Settings supplied");
			}
			if (string.IsNullOrEmpty(settings.BaseFeatureName))
			{
				throw new ArgumentException("Base Feature Name may not be empty");
			}
		}

		private void throwIfApplicationServerIsNotRunning(string userId, string connectionString)
		{
			var status = JobsDALClientHelper.GetStatus(new JobGlobalSettings(connectionString),
			                                           new Pims.Dal.Jobs(connectionString),
			                                           userId);
			if (!status.IsAlive)
			{
				throw new ApplicationServerNotRunningException();
			}
		}

		private static void throwIfNotExcelFile(Stream stream)
		{
			if (!stream.IsExcelFile())
			{
				throw new UnsupportedMediaTypeException("Supplied import file must be an Excel-file");
			}
		}

		private static void throwIfNotZipFile(Stream stream)
		{
			if (!ZipUtil.QuickCheckIfIsZipFile(stream))
			{
				throw new UnsupportedMediaTypeException("Supplied asset file must be a zip-file");
			}
		}

		#endregion

		/// <summary>Enum used to identify what kind of file this is</summary>
		private enum ImportFileKind
		{
			/// <summary>This is an import file</summary>
			ImportFile,
			/// <summary>This is an asset file</summary>
			AssetFile
		}
	}
}
