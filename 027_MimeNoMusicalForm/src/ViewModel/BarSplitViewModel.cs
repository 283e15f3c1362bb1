/*
 * Plays a score's beat and audio, either plainly or as a recording pass, and separately plays an
 * example wave file. StartRecord sets a recording flag and the plain play command clears it. While
 * the flag is set, the score player's PlayStarted and Stopped events become RequestStartRecord and
 * RequestStopRecording for the view to act on. The play, record, example and unload paths each
 * stop any example wave that is playing first. Title, bar range, score file and track properties
 * raise change notifications only when the value actually changes.
 */
using Music.Audio2;
using Music.MusicXml.Model;
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading.Tasks;
using Music.Audio2.Controls;
using Music.Audio2.SoundPlay;
using Music.Exceptions;
using WpfFrame.Commands;

namespace MimeNo.MusicalForm.ViewModel
{
	public class BarSplitViewModel : BeatScorePlayerViewModel
	{
		public event EventHandler? RequestPreparingRecord;
		public event EventHandler? RequestStartRecord;
		public event EventHandler? RequestStopRecording;

		/// <summary>
		/// Read by the ScorePlayer handlers to decide whether a playback is a recording; it stays
		/// true after playback stops until the play command resets it.
		/// </summary>
		private bool _needRecord = false;

		public BarSplitViewModel()
		{
			this.IsPreparedBeatEnable = true;
			// Clearing the flag before playing keeps the start and stop handlers from raising
			// recording requests for this playback.
			PlayBeatAndAudioAsyncCommand = new DelegateCommand(async () => {
				StopExampleWave();
				this._needRecord = false;
				await PlayBeatAndAudioAsync();
			}, () => AudioPlayer != null && AudioPlayer.CanPlay && !this.IsPreparing)
				.ObservesProperty(() => AudioPlayer)
				.ObservesProperty(() => AudioPlayer.CanPlay)
				.ObservesProperty(() => this.IsPreparing);

			StartRecordCommand = new DelegateCommand(async () => {
				await this.StartRecord();
			}, () => !this.IsPreparing && ScorePlayer.PlayStatus != Music.AudioBase.Enum.PlayStatus.Playing)
				.ObservesProperty(() => ScorePlayer.PlayStatus)
				.ObservesProperty(() => this.IsPreparing);

			// Enabled while not preparing, or at any time during playback.
			StopRecordCommand = new DelegateCommand(this.StopRecord, () => !this.IsPreparing || ScorePlayer.PlayStatus == Music.AudioBase.Enum.PlayStatus.Playing)
				.ObservesProperty(() => ScorePlayer.PlayStatus)
				.ObservesProperty(() => this.IsPreparing);

			this.PlayExampleWaveCommand = new DelegateCommand(this.PlayExampleWave, this.CanPlayExampleWave)
				.ObservesProperty(() => ScorePlayer.PlayStatus)
				.ObservesProperty(() => this.ExampleWavFile);

			this.UnLoadCommand = new DelegateCommand(this.UnLoad);

			// Subscribed once here, so every later playback reaches these handlers; _needRecord
			// decides whether they do anything.
			this.ScorePlayer.PlayStarted += ScorePlayer_PlayStarted;
			this.ScorePlayer.Stopped += ScorePlayer_Stopped;
		}

		private async Task StartRecord()
		{
			StopExampleWave();
			this._needRecord = true;

			// The capture device is checked before any event is raised or playback started, so the
			// view is not asked to prepare a recording on a failed device.
			if (ListenMmDeviceHelper.ListenCaptureDevice.DeviceError) {
				throw new FriendlyMessageException("请检查麦克风是否插好.");
			}

			// Raised before playback is awaited, so the view can prepare before PlayStarted leads
			// to RequestStartRecord.
			this.RequestPreparingRecord?.Invoke(this, EventArgs.Empty);
			await this.PlayBeatAndAudioAsync();
		}

		private void ScorePlayer_PlayStarted(object? sender, EventArgs e)
		{
			if (this._needRecord) {
				this.RequestStartRecord?.Invoke(this, EventArgs.Empty);
			}
		}

		private void StopRecord() => this.StopBeatAndAudio();

		private void ScorePlayer_Stopped(object? sender, EventArgs e)
		{
			if (this._needRecord) {
				this.RequestStopRecording?.Invoke(this, EventArgs.Empty);
			}
		}

		private string _exampleWavFile;
		public string ExampleWavFile
		{
			get => _exampleWavFile;
			set
			{
				if (string.Equals(_exampleWavFile, value, StringComparison.Ordinal)){
					return;
				}

				_exampleWavFile = value;
				// ExampleWavFileExists is derived from the path, so it is notified along with it.
				OnPropertyChanged(nameof(ExampleWavFileExists));
				OnPropertyChanged(nameof(ExampleWavFile));
			}
		}

		public bool ExampleWavFileExists => File.Exists(ExampleWavFile);

		public DelegateCommand StartRecordCommand { get; }
		public DelegateCommand StopRecordCommand { get; }
		public DelegateCommand UnLoadCommand { get; }
		public DelegateCommand PlayExampleWaveCommand { get; }

		/// <summary>
		/// Only when the score player is idle (Stopped, or Uninited before a score) and the file exists; File.Exists gives
		/// false for a null path.
		/// </summary>
		private bool CanPlayExampleWave()
		{
			return (ScorePlayer.PlayStatus == Music.AudioBase.Enum.PlayStatus.Stopped || ScorePlayer.PlayStatus == Music.AudioBase.Enum.PlayStatus.Uninited)
				&& File.Exists(this.ExampleWavFile);
		}

		private WaveEventPlayer? _wavePlayer;

		private void PlayExampleWave()
		{
			// Stopping first makes a repeat press restart the example; existence is checked again
			// because the file may vanish after CanExecute ran.
			StopExampleWave();

			if (!File.Exists(ExampleWavFile)) {
				return;
			}

			// A single player is created on first use and reused afterwards, with only its
			// AudioFile changed.
			if (_wavePlayer == null) {
				this._wavePlayer = new WaveEventPlayer();
			}

			this._wavePlayer.AudioFile = this.ExampleWavFile;
			this._wavePlayer.Play();
		}

		private void StopExampleWave()
		{
			this._wavePlayer?.Stop();
		}

		private void UnLoad()
		{
			this.StopExampleWave();
		}

		private string _title = string.Empty;
		public string Title
		{
			get => _title;
			set
			{
				if (string.Equals(_title, value, StringComparison.Ordinal)) {
					return;
				}

				_title = value;
				OnPropertyChanged(nameof(Title));
			}
		}

		private int _startBar;

		public int StartBar
		{
			get => _startBar;
			set
			{
				if (_startBar == value){
					return;
				}

				_startBar = value;
				OnPropertyChanged(nameof(StartBar));
			}
		}

		private int _endBar;

		public int EndBar
		{
			get => _endBar;
			set
			{
				if (_endBar == value){
					return;
				}

				_endBar = value;
				OnPropertyChanged(nameof(EndBar));
			}
		}

		private string _staffXmlFile = string.Empty;

		public string StaffXmlFile
		{
			get => _staffXmlFile;
			set
			{
				if (string.Equals(_staffXmlFile, value, StringComparison.Ordinal)) {
					return;
				}

				_staffXmlFile = value;
				OnPropertyChanged(nameof(StaffXmlFile));
			}
		}

		private IEnumerable<Track>? _trackInfos;

		public IEnumerable<Track>? TrackInfos
		{
			get => _trackInfos;
			set
			{
				// object.Equals compares references unless the sequence type overrides it, so
				// assigning a different collection with the same tracks still notifies.
				if (object.Equals(TrackInfos, value)) {
					return;
				}

				_trackInfos = value;
				OnPropertyChanged(nameof(TrackInfos));
			}
		}

		public override void Dispose()
		{
			// The example player is disposed before the base class releases its own resources.
			this._wavePlayer?.Dispose();
			base.Dispose();
		}
	}

}
