/*
 * Scores a recording against a score file through a remote service. Local files are uploaded with
 * FileClient to get URLs. Those URLs, the tempo and a score type are posted as JSON, and the
 * service replies with the URL of a JSON result. That result can then be downloaded and either
 * parsed into ScoreResultDetail or returned as raw text. Every Async method only runs its
 * synchronous twin on the thread pool. Calls go through the FileClient, ServiceUrls and TokenBox
 * given at construction, which are settable afterwards.
 */
using BaseExtensions;
using Music.HttpClient2.File;
using Music.Http2;
using Newtonsoft.Json;
using System.Text;
using System.Threading.Tasks;

namespace Music.HttpClient2.Answer
{
	public class ScoreClient
	{
		/// <summary>
		/// Built once from the shared default collaborators; because the properties are settable,
		/// changing them on Default affects every caller that uses it.
		/// </summary>
		public static ScoreClient Default { get; } = new ScoreClient(FileClient.Default, ServiceUrls.Default,TokenBox.Default);

		public FileClient FileClient { get; set; }
		public ServiceUrls ServiceUrls { get; set; }
		public TokenBox TokenBox { get; set; }

		public ScoreClient(FileClient fileClient, ServiceUrls serviceUrls,TokenBox tokenBox) {
			this.FileClient = fileClient;
			this.ServiceUrls = serviceUrls;
			this.TokenBox = tokenBox;
		}

		public Task<ScoreResultDetail> GetScoreResultDetailByFileAsync(string scoreFileName, string recordingFileName, string tempo) {
            return Task.Run(() => {
				return GetScoreResultDetailByFile(scoreFileName, recordingFileName, tempo);
            });
        }


		/// <summary>
		/// Uploads the score first and then the recording, each with an empty second argument. The
		/// three-argument call then binds to the URL overload, so scoreType falls back to "SING".
		/// </summary>
		public ScoreResultDetail GetScoreResultDetailByFile(string scoreFileName, string recordingFileName, string tempo) {
			string xmlUrl = FileClient.UploadFile(scoreFileName, "");
			string wavUrl = FileClient.UploadFile(recordingFileName, "");
			return GetScoreResultDetailByFileUrls(xmlUrl, wavUrl, tempo);
		}

		public Task<ScoreResultDetail> GetScoreResultDetailByFileUrlsAsync(string xmlFileUrl, string wavFileUrl, string tempo) {
			return Task.Run(() => {
				return GetScoreResultDetailByFileUrls(xmlFileUrl, wavFileUrl, tempo);
			});
		}

        /// <summary>
        /// Makes two round trips: the POST yields the location of the result JSON, and that
        /// location is then downloaded and deserialized.
        /// </summary>
        public ScoreResultDetail GetScoreResultDetailByFileUrls(string xmlFileUrl, string wavFileUrl, string tempo,string scoreType="SING") {
			string resultJsonUrl = GetScoreResultUrlByFileUrls(xmlFileUrl, wavFileUrl, tempo,scoreType);
			return ScoreResultDetailFromUrl(resultJsonUrl);
		}

		public Task<ScoreResultDetail> ScoreResultDetailFromUrlAsync(string resultJsonUrl) {
            return Task.Run(() => {
				return ScoreResultDetailFromUrl(resultJsonUrl);
            });
        }
		public ScoreResultDetail ScoreResultDetailFromUrl(string resultJsonUrl) {
			
			// The bytes are decoded as UTF-8; Newtonsoft matches JSON keys to these properties
			// case-insensitively by default, so keys like noteCount still fill NoteCount.
			var downloadData = HttpFileDownloader.HttpDownloadToByteArray(resultJsonUrl);
			return JsonConvert.DeserializeObject<ScoreResultDetail>(Encoding.UTF8.GetString(downloadData));
		}

		public class ScoreResultDetail{
			public int NoteCount { get; set; }
			public int SampleSpeed { get; set; }
			public int VoiceSpeed { get; set; }
			public int RhythmAccuracy { get; set; }
			public int PitchAccuracy { get; set; }
			public int Accuracy { get; set; }
		}

    	/// <summary>
    	/// Same name as the three-argument version, but this overload returns the result URL string
    	/// rather than a parsed detail. It is chosen only when a scoreType argument is passed.
    	/// </summary>
    	public Task<string> GetScoreResultDetailByFileAsync(string xmlFile, string wavFile, string tempo, string scoreType) {
			return Task.Run(() => {
				return GetScoreResultDetailByFile(xmlFile, wavFile, tempo, scoreType);
			});
		}

		public string GetScoreResultDetailByFile(string xmlFile, string wavFile, string tempo, string scoreType) {
			string xmlUrl = FileClient.UploadFile(xmlFile, "");
			string wavUrl = FileClient.UploadFile(wavFile, "");
			return GetScoreResultUrlByFileUrls(xmlUrl,wavUrl,tempo,scoreType);
		}

		public Task<string> GetScoreResultUrlByFileUrlsAsync(string xmlFileUrl, string wavFileUrl, string tempo, string scoreType) {
			return Task.Run(() => {
				return GetScoreResultUrlByFileUrls(xmlFileUrl, wavFileUrl, tempo, scoreType);
			});
		}
        
		/// <summary>
		/// All four descriptive fields get the same fixed literal text, so only the file URLs,
		/// tempo and scoreType vary per request. The body goes to ServiceAddress plus
		/// "/assist/answer/mc" with the current token and 300000 as the last argument. The method
		/// returns whatever string HttpPostJson yields.
		/// </summary>
		public string GetScoreResultUrlByFileUrls(string xmlFileUrl, string wavFileUrl, string tempo, string scoreType) {
			ScoreParameter scoreParameter = new ScoreParameter() {
				StandardFile = xmlFileUrl,
				AnswerFile = wavFileUrl,
				Tempo = tempo,
				Song = "未知",
				Catalog = "未知",
				Grade = "未知",
				Unit = "未知",
				ScoreType = scoreType
			};
			return HttpHelper.HttpPostJson<string>(ServiceUrls.ServiceAddress + "/assist/answer/mc", scoreParameter.ToJson(),this.TokenBox.Token,300000);
        }

		public static Task<string> GetScoreResultJsonFromUrlAsync(string resultJsonUrl) {
            return Task.Run(() => {
				return GetScoreResultJsonFromUrl(resultJsonUrl);
            });
        }
		/// <summary>
		/// Static, so it needs no client instance; it returns the downloaded JSON as text without
		/// parsing it.
		/// </summary>
		public static string GetScoreResultJsonFromUrl(string resultJsonUrl) {
			byte[] downloadData = HttpFileDownloader.HttpDownloadToByteArray(resultJsonUrl);
			return Encoding.UTF8.GetString(downloadData);
		}

	}

	/// <summary>
	/// ToJson writes these properties under the camelCase names in the attributes; the service
	/// reads this shape as the body of the scoring POST.
	/// </summary>
	public class ScoreParameter {
		[JsonProperty(PropertyName = "standardFile")]
		public string StandardFile { get; set; }
		[JsonProperty(PropertyName = "answerFile")]
		public string AnswerFile { get; set; }
		[JsonProperty(PropertyName = "grade")]
		public string Grade { get; set; }
		[JsonProperty(PropertyName = "catalog")]
		public string Catalog { get; set; }
		[JsonProperty(PropertyName = "unit")]
		public string Unit { get; set; }
		[JsonProperty(PropertyName = "song")]
		public string Song { get; set; }
		[JsonProperty(PropertyName = "tempo")]
		public string Tempo { get; set; }

		[JsonProperty(PropertyName = "scoreType")]
		public string ScoreType { get; set; }
		public string ToJson() {
			return JsonConvert.SerializeObject(this);
		}
    }
}
