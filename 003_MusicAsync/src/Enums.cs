/*
 * Status values for a download's lifecycle, and ways to name the saved file.
 */
namespace Music.Async
{
	public enum UpdatingStatus
	{
		NotStarted,
		Downloading,
		DownloadError,
		Done,
	}

	public enum LocalFileNameModes
	{
		UrlMd5,
		OriginName,
	}
}
