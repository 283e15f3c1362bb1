/*
 * Immutable record pairing a rhythm pattern's integer index with its name, both fixed by the
 * constructor.
 */
using System;

namespace Music.MusicXml.FeatureExtract
{
    /// <summary>
    /// 节奏型总结，包含索引与名称
    /// </summary>
    public class RhythmPatternSummary
    {
        public RhythmPatternSummary(int index, string name)
        {
            Index = index;
            Name = name;
        }
        /// <summary>
        /// 索引
        /// </summary>
        public int Index { get; }
        /// <summary>
        /// 名称
        /// </summary>
        public string Name { get; }
        /// <summary>
        /// Tab-separated text, e.g. index 3 with name "x" gives "Index:", tab, "3", tab, "Name:",
        /// tab, "x".
        /// </summary>
        public override string ToString()
        {
            return $"Index:\t{Index}\tName:\t{Name}";
        }
    }
}
