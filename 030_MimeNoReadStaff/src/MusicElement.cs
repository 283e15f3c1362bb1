/*
 * Holds one musical entry for data binding: an example path, a drum path, display text, a tone
 * name, a parsed MusicXML Score with its tracks, and a tone-group flag. Each setter returns early
 * on an unchanged value and otherwise raises PropertyChanged with the property's name, so bound
 * views refresh only on real changes. HasExample is derived from ExamplePath inside that setter.
 * The constructor assigns every property through its setter, so the same rules apply from the
 * start.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using Music.MusicXml.Model;

namespace MimeNo.ReadStaff
{
    //核心類別MusicElement
    //主要屬性：
    //  *Example.xml資料的位置路徑
    //  *Drum.xml資料的檔案路徑
    //  *Score資料
    public class MusicElement:INotifyPropertyChanged
    {
        private string _toneName;
        private Score _score; 
        private IEnumerable<Track> _lstTracks;         
        private bool _isToneGroup;
        private string _text;
        private string _drumPath;
        private string _examplePath;
        private bool _hasExample;

        public event PropertyChangedEventHandler PropertyChanged;
        /// <summary>
        /// Raises PropertyChanged with the given name; the null-conditional call makes it a no-op
        /// when nothing is subscribed, as during construction.
        /// </summary>
        public void NotifyPropertyChanged(string changedInfo)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(changedInfo));
        }
      
        public string ToneName
        {
            get => _toneName;
            set
            {
                // Ordinal comparison treats two nulls as equal but null and empty as different, so
                // changing null to an empty string still raises the event.
                if (string.Equals(_toneName, value, StringComparison.Ordinal)) return;                
                _toneName = value;
                NotifyPropertyChanged("ToneName");
            }
        }
        public Score Score
        {
            get => _score;
            set
            {
                if (Equals(_score, value)) return;                
                _score = value;
                NotifyPropertyChanged("Score");
            }
        }
        public IEnumerable<Track> Tracks
        {
            get => _lstTracks;
            set
            {
                // Compares with the current sequence via object.Equals, so a new collection
                // holding the same tracks still counts as a change.
                if (Equals(Tracks, value)) return;               
                _lstTracks = value;
                NotifyPropertyChanged("Tracks");
            }
        }
        public bool IsToneGroup
        {
            get => _isToneGroup;
            set
            {
                if (_isToneGroup == value) return;
                _isToneGroup = value;
                NotifyPropertyChanged("IsToneGroup");
            }
        }
        public string Text
        {
            get => _text;
            set
            {
                if (string.Equals(_text, value, StringComparison.Ordinal)) return;
                _text = value;
                NotifyPropertyChanged("Text");
            }
        }
        public string DrumPath
        {
            get => _drumPath;
            set
            {
                if (string.Equals(_drumPath, value, StringComparison.Ordinal)) return;
                _drumPath = value;
                NotifyPropertyChanged("DrumPath");
            }
        }
        public string ExamplePath
        {
            get => _examplePath;
            set
            {
                if (string.Equals(_examplePath, value, StringComparison.Ordinal)) return;                
                _examplePath = value;
                NotifyPropertyChanged("ExamplePath");
                // Runs after the ExamplePath notification; setting a path on an element whose path
                // was null raises ExamplePath, then HasExample flips to true and raises its own
                // event.
                HasExample = !string.IsNullOrEmpty(_examplePath);
            }
        }
        public bool HasExample
        {
            get => _hasExample;
            set
            {
                if (_hasExample == value) return;
                _hasExample = value;
                NotifyPropertyChanged("HasExample");
            }
        }


        public MusicElement(string examplePath, string drumPath, string strText, string tone, Score score, bool isToneGroup = false)
        {
            ExamplePath = examplePath;
            DrumPath = drumPath;
            Text = strText;
            ToneName = tone;
            Score = score;
            // Reads Tracks from the passed score, so a null score throws here after the earlier
            // properties are already set.
            Tracks = score.Tracks;
            IsToneGroup = isToneGroup;
        }
    }
}
