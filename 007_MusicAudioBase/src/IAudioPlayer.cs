using System;
using System.ComponentModel;
using Music.AudioBase.Enum;

namespace Music.AudioBase
{
    /// <summary>
    /// 音频播放器接口
    /// </summary>
    public interface IAudioPlayer : IDisposable, INotifyPropertyChanged
    {
        /// <summary>
        /// The loop range bounds are long values and declare no unit, unlike the position methods,
        /// which use milliseconds as double.
        /// </summary>
        long LoopStartPos { get; set; }
        long LoopEndPos { get; set; }

        /// <summary>
        /// 音量
        /// </summary>
        float Volume { get; set; }

        /// <summary>
        /// 音量变化事件
        /// </summary>
        event EventHandler VolumeChanged;

        /// <summary>
        /// 是否可以改变速率
        /// </summary>
        bool CanChangeTempo { get; }

        /// <summary>
        /// 节拍
        /// </summary>
        int Tempo { get; set; }

        /// <summary>
        /// 节拍变化事件
        /// </summary>
        event EventHandler TempoChanged;

        /// <summary>
        /// 播放状态
        /// </summary>
        PlayStatus PlayStatus { get; }
        /// <summary>
        /// Paired with PlayStatus, which takes the None, Stopped, Playing or Paused values.
        /// </summary>
        event EventHandler PlayStatusChanged;

        /// <summary>
        /// 是否可以播放
        /// </summary>
        bool CanPlay { get; }

        /// <summary>
        /// 播放
        /// </summary>
        void Play();

        /// <summary>
        /// 开始播放事件
        /// </summary>
        event EventHandler PlayStarted;

        /// <summary>
        /// 播放完成事件
        /// </summary>
        event EventHandler PlayComplete;

        /// <summary>
        /// 是否可以暂停
        /// </summary>
        bool CanPause { get; }

        /// <summary>
        /// 暂停
        /// </summary>
        void Pause();

        /// <summary>
        /// 暂停事件
        /// </summary>
        event EventHandler Paused;

        /// <summary>
        /// 是否可以再次播放
        /// </summary>
        bool CanResume { get; }

        /// <summary>
        /// 再次开始播放
        /// </summary>
        void Resume();

        /// <summary>
        /// Resumed is paired with Resume and Stopped with Stop, in the same way that PlayStarted
        /// and Paused pair with Play and Pause.
        /// </summary>
        event EventHandler Resumed;
        event EventHandler Stopped;

        /// <summary>
        /// 是否可以停止
        /// </summary>
        bool CanStop { get; }

        /// <summary>
        /// 停止
        /// </summary>
        void Stop();

        /// <summary>
        /// Paired with IsProcessingCommand. Implementers also inherit PropertyChanged from
        /// INotifyPropertyChanged and Dispose from IDisposable.
        /// </summary>
        event EventHandler IsProcessingCommandChanged;

        /// <summary>
        /// 是否正在处理命令
        /// </summary>
        bool IsProcessingCommand { get; }

        /// <summary>
        /// 当前播放位置(毫秒)
        /// </summary>
        /// <returns></returns>
        double GetPositionInMilliseconds();

        /// <summary>
        /// 设置当前播放位置
        /// </summary>
        /// <param name="milliseconds"></param>
        void SetPositionInMilliseconds(double milliseconds);

        /// <summary>
        /// 获取时长(毫秒)
        /// </summary>
        double GetLengthInMilliseconds();

        /// <summary>
        /// 获取标准时长(秒)
        /// </summary>
        double GetLengthInSecondsWithTempo();

        /// <summary>
        /// 获取标准时长(毫秒)
        /// </summary>
        double GetLengthInMillisecondsWithTempo();
    }
}
