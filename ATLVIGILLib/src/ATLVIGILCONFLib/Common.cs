/*
 * Enumerations and a struct for exporting and importing configuration: error codes, a status set
 * with extra aliases, and two flags that mark which threads need a restart.
 */
namespace ATLVIGILCONFLib
{
	public enum eVigilConfErrorCode
	{
		eUnknownError,
		eNoFileNameSpecified,
		eFileIOError,
		eFailedToSetPermissions,
		eExportRegFailed,
		eImportRegFailed,
		eFailedToOpenFiles,
		eFailedToCloseFiles,
		eCorruptAutologon
	};

	public enum eVigilConfStatus
	{
		eOk = 0,
		eExporting,
		eExportFailed,
		eExportCancelled,
		eExportSuccess,
		eImporting,
		eImportFailed,
		eImportCancelled,
		eImportSuccess,
		// Names 001 uses for the states above, and two end states the list lacks.
		VigilConf_ConfExported = eExportSuccess,
		VigilConf_ConfExportFailed = eExportFailed,
		VigilConf_ConfImported = eImportSuccess,
		VigilConf_ConfImportFailed = eImportFailed,
		/// <summary>
		/// eImportSuccess counts up to 8, so 9 and 10 give these two states their own values
		/// instead of sharing one with an existing state.
		/// </summary>
		VigilConf_ExtractRegistryFile = 9,
		VigilConf_ConfIncorrectVersion = 10
	}

	public struct tagThreadRestart
	{
		public bool bRestartPOS;
		public bool bRestartCapture;
	};
}
