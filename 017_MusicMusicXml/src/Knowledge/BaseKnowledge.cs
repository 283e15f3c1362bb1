/*
 * Holds fixed music-theory lookup data for the seven note steps and the fifteen key signatures the
 * tables cover (no accidentals, one to seven sharps, one to seven flats), plus two converters: one
 * turns an accidental mode into a spelling prefix, the other turns an octave number into a Chinese
 * pitch-group name. All data lives in static readonly fields filled by initializers, so it is
 * built once when the type initializes and is never written by the code here. The readonly
 * modifier only fixes the field references; the lists and dictionaries themselves stay mutable and
 * are shared by every caller. The prefixes ToText returns ("#", "X", "b", "bb" or empty) are the
 * same ones that begin the spelling keys of KeySigSingNameDictionary, so a prefix followed by a
 * step letter has that key's form.
 */
using System;
using System.Collections.Generic;

namespace Music.MusicXml.Knowledge
{
    /// <summary>
    /// StepsList holds the letters C to B in ascending order, so a letter's index is its position
    /// within one octave. HalfNoteAccidentalTypesDictionary is keyed by 0 through 11, and most keys
    /// hold three accidental types while key 8 holds two. KeySigAccidentalDictionary gives each of
    /// the seven letters Sharp, Flat or None per key signature. Sharps accumulate in the order F,
    /// C, G, D, A, E, B and flats in the order B, E, A, D, G, C, F, so Sharp3 sharps F, C and G.
    /// Its keys are strings while StepsList holds chars, so a char must be converted before lookup.
    /// </summary>
    public static class BaseKnowledge
    {
        /// <summary>
        /// 七个音级的列表
        /// </summary>
        public static readonly List<char> StepsList = new List<char>() { 'C', 'D', 'E', 'F', 'G', 'A', 'B' };

        /// <summary>
        /// 与半音步骤相关的移调表
        /// </summary>
        public static readonly Dictionary<int, List<Model.AccidentalType>> HalfNoteAccidentalTypesDictionary = new Dictionary<int, List<Model.AccidentalType>>()
        {
            [0] = new List<Model.AccidentalType>() { Model.AccidentalType.DoubleFlat, Model.AccidentalType.None, Model.AccidentalType.Sharp },
            [1] = new List<Model.AccidentalType>() { Model.AccidentalType.Flat, Model.AccidentalType.Sharp, Model.AccidentalType.DoubleSharp },
            [2] = new List<Model.AccidentalType>() { Model.AccidentalType.DoubleFlat, Model.AccidentalType.None, Model.AccidentalType.DoubleSharp },
            [3] = new List<Model.AccidentalType>() { Model.AccidentalType.DoubleFlat, Model.AccidentalType.Flat, Model.AccidentalType.Sharp },
            [4] = new List<Model.AccidentalType>() { Model.AccidentalType.Flat, Model.AccidentalType.None, Model.AccidentalType.DoubleSharp },
            [5] = new List<Model.AccidentalType>() { Model.AccidentalType.DoubleFlat, Model.AccidentalType.None, Model.AccidentalType.Sharp },
            [6] = new List<Model.AccidentalType>() { Model.AccidentalType.Flat, Model.AccidentalType.Sharp, Model.AccidentalType.DoubleSharp },
            [7] = new List<Model.AccidentalType>() { Model.AccidentalType.DoubleFlat, Model.AccidentalType.None, Model.AccidentalType.DoubleSharp },
            [8] = new List<Model.AccidentalType>() { Model.AccidentalType.Flat, Model.AccidentalType.Sharp },
            [9] = new List<Model.AccidentalType>() { Model.AccidentalType.DoubleFlat, Model.AccidentalType.None, Model.AccidentalType.DoubleSharp },
            [10] = new List<Model.AccidentalType>() { Model.AccidentalType.DoubleFlat, Model.AccidentalType.Flat, Model.AccidentalType.Sharp },
            [11] = new List<Model.AccidentalType>() { Model.AccidentalType.Flat, Model.AccidentalType.None, Model.AccidentalType.DoubleSharp },
        };

        /// <summary>
        /// 调号与音级对应的变音表
        /// </summary>
        public static readonly Dictionary<Model.KeySigType, Dictionary<string, Model.AccidentalType>> KeySigAccidentalDictionary = new Dictionary<Model.KeySigType, Dictionary<string, Model.AccidentalType>>()
        {
            [Model.KeySigType.Sharp1] = new Dictionary<string, Model.AccidentalType>() { ["C"] = Model.AccidentalType.None, ["D"] = Model.AccidentalType.None, ["E"] = Model.AccidentalType.None, ["F"] = Model.AccidentalType.Sharp, ["G"] = Model.AccidentalType.None, ["A"] = Model.AccidentalType.None, ["B"] = Model.AccidentalType.None },
            [Model.KeySigType.Sharp2] = new Dictionary<string, Model.AccidentalType>() { ["C"] = Model.AccidentalType.Sharp, ["D"] = Model.AccidentalType.None, ["E"] = Model.AccidentalType.None, ["F"] = Model.AccidentalType.Sharp, ["G"] = Model.AccidentalType.None, ["A"] = Model.AccidentalType.None, ["B"] = Model.AccidentalType.None },
            [Model.KeySigType.Sharp3] = new Dictionary<string, Model.AccidentalType>() { ["D"] = Model.AccidentalType.None, ["E"] = Model.AccidentalType.None, ["A"] = Model.AccidentalType.None, ["B"] = Model.AccidentalType.None, ["F"] = Model.AccidentalType.Sharp, ["C"] = Model.AccidentalType.Sharp, ["G"] = Model.AccidentalType.Sharp },
            [Model.KeySigType.Sharp4] = new Dictionary<string, Model.AccidentalType>() { ["E"] = Model.AccidentalType.None, ["A"] = Model.AccidentalType.None, ["B"] = Model.AccidentalType.None, ["F"] = Model.AccidentalType.Sharp, ["C"] = Model.AccidentalType.Sharp, ["G"] = Model.AccidentalType.Sharp, ["D"] = Model.AccidentalType.Sharp },
            [Model.KeySigType.Sharp5] = new Dictionary<string, Model.AccidentalType>() { ["E"] = Model.AccidentalType.None, ["B"] = Model.AccidentalType.None, ["F"] = Model.AccidentalType.Sharp, ["C"] = Model.AccidentalType.Sharp, ["G"] = Model.AccidentalType.Sharp, ["D"] = Model.AccidentalType.Sharp, ["A"] = Model.AccidentalType.Sharp },
            [Model.KeySigType.Sharp6] = new Dictionary<string, Model.AccidentalType>() { ["B"] = Model.AccidentalType.None, ["F"] = Model.AccidentalType.Sharp, ["C"] = Model.AccidentalType.Sharp, ["G"] = Model.AccidentalType.Sharp, ["D"] = Model.AccidentalType.Sharp, ["A"] = Model.AccidentalType.Sharp, ["E"] = Model.AccidentalType.Sharp },
            [Model.KeySigType.Sharp7] = new Dictionary<string, Model.AccidentalType>() { ["F"] = Model.AccidentalType.Sharp, ["C"] = Model.AccidentalType.Sharp, ["G"] = Model.AccidentalType.Sharp, ["D"] = Model.AccidentalType.Sharp, ["A"] = Model.AccidentalType.Sharp, ["E"] = Model.AccidentalType.Sharp, ["B"] = Model.AccidentalType.Sharp },
            [Model.KeySigType.Flat1] = new Dictionary<string, Model.AccidentalType>() { ["F"] = Model.AccidentalType.None, ["C"] = Model.AccidentalType.None, ["G"] = Model.AccidentalType.None, ["D"] = Model.AccidentalType.None, ["A"] = Model.AccidentalType.None, ["E"] = Model.AccidentalType.None, ["B"] = Model.AccidentalType.Flat },
            [Model.KeySigType.Flat2] = new Dictionary<string, Model.AccidentalType>() { ["F"] = Model.AccidentalType.None, ["C"] = Model.AccidentalType.None, ["G"] = Model.AccidentalType.None, ["D"] = Model.AccidentalType.None, ["A"] = Model.AccidentalType.None, ["B"] = Model.AccidentalType.Flat, ["E"] = Model.AccidentalType.Flat },
            [Model.KeySigType.Flat3] = new Dictionary<string, Model.AccidentalType>() { ["F"] = Model.AccidentalType.None, ["C"] = Model.AccidentalType.None, ["G"] = Model.AccidentalType.None, ["D"] = Model.AccidentalType.None, ["B"] = Model.AccidentalType.Flat, ["E"] = Model.AccidentalType.Flat, ["A"] = Model.AccidentalType.Flat },
            [Model.KeySigType.Flat4] = new Dictionary<string, Model.AccidentalType>() { ["F"] = Model.AccidentalType.None, ["C"] = Model.AccidentalType.None, ["G"] = Model.AccidentalType.None, ["B"] = Model.AccidentalType.Flat, ["E"] = Model.AccidentalType.Flat, ["A"] = Model.AccidentalType.Flat, ["D"] = Model.AccidentalType.Flat },
            [Model.KeySigType.Flat5] = new Dictionary<string, Model.AccidentalType>() { ["F"] = Model.AccidentalType.None, ["C"] = Model.AccidentalType.None, ["B"] = Model.AccidentalType.Flat, ["E"] = Model.AccidentalType.Flat, ["A"] = Model.AccidentalType.Flat, ["D"] = Model.AccidentalType.Flat, ["G"] = Model.AccidentalType.Flat },
            [Model.KeySigType.Flat6] = new Dictionary<string, Model.AccidentalType>() { ["F"] = Model.AccidentalType.None, ["B"] = Model.AccidentalType.Flat, ["E"] = Model.AccidentalType.Flat, ["A"] = Model.AccidentalType.Flat, ["D"] = Model.AccidentalType.Flat, ["G"] = Model.AccidentalType.Flat, ["C"] = Model.AccidentalType.Flat },
            [Model.KeySigType.Flat7] = new Dictionary<string, Model.AccidentalType>() { ["B"] = Model.AccidentalType.Flat, ["E"] = Model.AccidentalType.Flat, ["A"] = Model.AccidentalType.Flat, ["D"] = Model.AccidentalType.Flat, ["G"] = Model.AccidentalType.Flat, ["C"] = Model.AccidentalType.Flat, ["F"] = Model.AccidentalType.Flat },
            [Model.KeySigType.Sharp0] = new Dictionary<string, Model.AccidentalType>() { ["F"] = Model.AccidentalType.None, ["C"] = Model.AccidentalType.None, ["G"] = Model.AccidentalType.None, ["D"] = Model.AccidentalType.None, ["A"] = Model.AccidentalType.None, ["E"] = Model.AccidentalType.None, ["B"] = Model.AccidentalType.None },
        };

        /// <summary>
        /// 调号与升降号符号音级名对应表
        /// </summary>
        public static readonly Dictionary<Model.KeySigType, Dictionary<string, List<string>>> KeySigSingNameDictionary = new Dictionary<Model.KeySigType, Dictionary<string, List<string>>>()
        {
            [Model.KeySigType.Sharp1] = new Dictionary<string, List<string>>()
            {
                ["XG"] = new List<string>() { "Xdo" },
                ["XA"] = new List<string>() { "Xre" },
                ["XB"] = new List<string>() { "Xmi" },
                ["XC"] = new List<string>() { "Xfa" },
                ["XD"] = new List<string>() { "Xsol" },
                ["XE"] = new List<string>() { "Xla" },
                ["#G"] = new List<string>() { "Xsi", "#do" },
                ["#A"] = new List<string>() { "#re" },
                ["#B"] = new List<string>() { "#mi" },
                ["#C"] = new List<string>() { "#fa" },
                ["#D"] = new List<string>() { "#sol" },
                ["#E"] = new List<string>() { "#la" },
                ["XF"] = new List<string>() { "#si" },
                ["G"] = new List<string>() { "do" },
                ["A"] = new List<string>() { "re" },
                ["B"] = new List<string>() { "mi" },
                ["C"] = new List<string>() { "fa" },
                ["D"] = new List<string>() { "sol" },
                ["E"] = new List<string>() { "la" },
                ["#F"] = new List<string>() { "si" },
                ["bG"] = new List<string>() { "bdo" },
                ["bA"] = new List<string>() { "bre" },
                ["bB"] = new List<string>() { "bmi" },
                ["bC"] = new List<string>() { "bfa" },
                ["bD"] = new List<string>() { "bsol" },
                ["bE"] = new List<string>() { "bla" },
                ["F"] = new List<string>() { "bsi" },
                ["bbG"] = new List<string>() { "bbdo" },
                ["bbA"] = new List<string>() { "bbre" },
                ["bbB"] = new List<string>() { "bbmi" },
                ["bbC"] = new List<string>() { "bbfa" },
                ["bbD"] = new List<string>() { "bbsol" },
                ["bbE"] = new List<string>() { "bbla" },
                ["bF"] = new List<string>() { "bbsi" }

            },
            [Model.KeySigType.Sharp2] = new Dictionary<string, List<string>>()
            {

                ["XD"] = new List<string>() { "Xdo" },
                ["XE"] = new List<string>() { "Xre" },
                ["#G"] = new List<string>() { "Xmi", "#fa" },
                ["XG"] = new List<string>() { "Xfa" },
                ["XA"] = new List<string>() { "Xsol" },
                ["XB"] = new List<string>() { "Xla" },
                ["#D"] = new List<string>() { "Xsi", "#do" },
                ["#E"] = new List<string>() { "#re" },
                ["XF"] = new List<string>() { "#mi" },
                ["#A"] = new List<string>() { "#sol" },
                ["#B"] = new List<string>() { "#la" },
                ["XC"] = new List<string>() { "#si" },
                ["D"] = new List<string>() { "do" },
                ["E"] = new List<string>() { "re" },
                ["#F"] = new List<string>() { "mi" },
                ["G"] = new List<string>() { "fa" },
                ["A"] = new List<string>() { "sol" },
                ["B"] = new List<string>() { "la" },
                ["#C"] = new List<string>() { "si" },
                ["bD"] = new List<string>() { "bdo" },
                ["bE"] = new List<string>() { "bre" },
                ["F"] = new List<string>() { "bmi" },
                ["bG"] = new List<string>() { "bfa" },
                ["bA"] = new List<string>() { "bsol" },
                ["bB"] = new List<string>() { "bla" },
                ["C"] = new List<string>() { "bsi" },
                ["bbD"] = new List<string>() { "bbdo" },
                ["bbE"] = new List<string>() { "bbre" },
                ["bF"] = new List<string>() { "bbmi" },
                ["bbG"] = new List<string>() { "bbfa" },
                ["bbA"] = new List<string>() { "bbsol" },
                ["bbB"] = new List<string>() { "bbla" },
                ["bC"] = new List<string>() { "bbsi" }
            },
            [Model.KeySigType.Sharp3] = new Dictionary<string, List<string>>()
            {
                ["XA"] = new List<string>() { "Xdo" },
                ["XB"] = new List<string>() { "Xre" },
                ["#D"] = new List<string>() { "Xmi", "#fa" },
                ["XD"] = new List<string>() { "Xfa" },
                ["XE"] = new List<string>() { "Xsol" },
                ["#G"] = new List<string>() { "Xla", "si" },
                ["#A"] = new List<string>() { "Xsi", "#do" },
                ["#B"] = new List<string>() { "#re" },
                ["XC"] = new List<string>() { "#mi" },
                ["#E"] = new List<string>() { "#sol" },
                ["XF"] = new List<string>() { "#la" },
                ["XG"] = new List<string>() { "#si" },
                ["A"] = new List<string>() { "do" },
                ["B"] = new List<string>() { "re" },
                ["#C"] = new List<string>() { "mi" },
                ["D"] = new List<string>() { "fa" },
                ["E"] = new List<string>() { "sol" },
                ["#F"] = new List<string>() { "la" },
                ["bA"] = new List<string>() { "bdo" },
                ["bB"] = new List<string>() { "bre" },
                ["C"] = new List<string>() { "bmi" },
                ["bD"] = new List<string>() { "bfa" },
                ["bE"] = new List<string>() { "bsol" },
                ["F"] = new List<string>() { "bla" },
                ["G"] = new List<string>() { "bsi" },
                ["bbA"] = new List<string>() { "bbdo" },
                ["bbB"] = new List<string>() { "bbre" },
                ["bC"] = new List<string>() { "bbmi" },
                ["bbD"] = new List<string>() { "bbfa" },
                ["bbE"] = new List<string>() { "bbsol" },
                ["bF"] = new List<string>() { "bbla" },
                ["bG"] = new List<string>() { "bbsi" }
            },
            [Model.KeySigType.Sharp4] = new Dictionary<string, List<string>>()
            {
                ["XE"] = new List<string>() { "Xdo" },
                ["#G"] = new List<string>() { "Xre", "mi" },
                ["#A"] = new List<string>() { "Xmi", "#fa" },
                ["XA"] = new List<string>() { "Xfa" },
                ["XB"] = new List<string>() { "Xsol" },
                ["#D"] = new List<string>() { "Xla", "si" },
                ["#E"] = new List<string>() { "Xsi", "#do" },
                ["XF"] = new List<string>() { "#re" },
                ["XG"] = new List<string>() { "#mi" },
                ["#B"] = new List<string>() { "#sol" },
                ["XC"] = new List<string>() { "#la" },
                ["XD"] = new List<string>() { "#si" },
                ["E"] = new List<string>() { "do" },
                ["#F"] = new List<string>() { "re" },
                ["A"] = new List<string>() { "fa" },
                ["B"] = new List<string>() { "sol" },
                ["#C"] = new List<string>() { "la" },
                ["bE"] = new List<string>() { "bdo" },
                ["F"] = new List<string>() { "bre" },
                ["G"] = new List<string>() { "bmi" },
                ["bA"] = new List<string>() { "bfa" },
                ["bB"] = new List<string>() { "bsol" },
                ["C"] = new List<string>() { "bla" },
                ["D"] = new List<string>() { "bsi" },
                ["bbE"] = new List<string>() { "bbdo" },
                ["bF"] = new List<string>() { "bbre" },
                ["bG"] = new List<string>() { "bbmi" },
                ["bbA"] = new List<string>() { "bbfa" },
                ["bbB"] = new List<string>() { "bbsol" },
                ["bC"] = new List<string>() { "bbla" },
                ["bD"] = new List<string>() { "bbsi" }
            },
            [Model.KeySigType.Sharp5] = new Dictionary<string, List<string>>()
            {
                ["XB"] = new List<string>() { "Xdo" },
                ["#D"] = new List<string>() { "Xre", "mi" },
                ["#E"] = new List<string>() { "Xmi", "#fa" },
                ["XE"] = new List<string>() { "Xfa" },
                ["#G"] = new List<string>() { "Xsol", "la" },
                ["#A"] = new List<string>() { "Xla", "si" },
                ["#B"] = new List<string>() { "Xsi", "#do" },
                ["XC"] = new List<string>() { "#re" },
                ["XD"] = new List<string>() { "#mi" },
                ["XF"] = new List<string>() { "#sol" },
                ["XG"] = new List<string>() { "#la" },
                ["XA"] = new List<string>() { "#si" },
                ["B"] = new List<string>() { "do" },
                ["#C"] = new List<string>() { "re" },
                ["E"] = new List<string>() { "fa" },
                ["#F"] = new List<string>() { "sol" },
                ["bB"] = new List<string>() { "bdo" },
                ["C"] = new List<string>() { "bre" },
                ["D"] = new List<string>() { "bmi" },
                ["bE"] = new List<string>() { "bfa" },
                ["F"] = new List<string>() { "bsol" },
                ["G"] = new List<string>() { "bla" },
                ["A"] = new List<string>() { "bsi" },
                ["bbB"] = new List<string>() { "bbdo" },
                ["bC"] = new List<string>() { "bbre" },
                ["bD"] = new List<string>() { "bbmi" },
                ["bbE"] = new List<string>() { "bbfa" },
                ["bF"] = new List<string>() { "bbsol" },
                ["bG"] = new List<string>() { "bbla" },
                ["bA"] = new List<string>() { "bbsi" }
            },
            [Model.KeySigType.Sharp6] = new Dictionary<string, List<string>>()
            {
                ["#G"] = new List<string>() { "Xdo", "re" },
                ["#A"] = new List<string>() { "Xre", "mi" },
                ["#B"] = new List<string>() { "Xmi", "#fa" },
                ["XB"] = new List<string>() { "Xfa" },
                ["#D"] = new List<string>() { "Xsol", "la" },
                ["#E"] = new List<string>() { "Xla", "si" },
                ["XF"] = new List<string>() { "Xsi", "#do" },
                ["XG"] = new List<string>() { "#re" },
                ["XA"] = new List<string>() { "#mi" },
                ["XC"] = new List<string>() { "#sol" },
                ["XD"] = new List<string>() { "#la" },
                ["XE"] = new List<string>() { "#si" },
                ["#F"] = new List<string>() { "do" },
                ["B"] = new List<string>() { "fa" },
                ["#C"] = new List<string>() { "sol" },
                ["F"] = new List<string>() { "bdo" },
                ["G"] = new List<string>() { "bre" },
                ["A"] = new List<string>() { "bmi" },
                ["bB"] = new List<string>() { "bfa" },
                ["C"] = new List<string>() { "bsol" },
                ["D"] = new List<string>() { "bla" },
                ["E"] = new List<string>() { "bsi" },
                ["bF"] = new List<string>() { "bbdo" },
                ["bG"] = new List<string>() { "bbre" },
                ["bA"] = new List<string>() { "bbmi" },
                ["bbB"] = new List<string>() { "bbfa" },
                ["bC"] = new List<string>() { "bbsol" },
                ["bD"] = new List<string>() { "bbla" },
                ["bE"] = new List<string>() { "bbsi" }
            },
            [Model.KeySigType.Sharp7] = new Dictionary<string, List<string>>()
            {
                ["#D"] = new List<string>() { "Xdo", "re" },
                ["#E"] = new List<string>() { "Xre", "mi" },
                ["XF"] = new List<string>() { "Xmi", "#fa" },
                ["#G"] = new List<string>() { "Xfa", "sol" },
                ["#A"] = new List<string>() { "Xsol", "la" },
                ["#B"] = new List<string>() { "Xla", "si" },
                ["XC"] = new List<string>() { "Xsi", "#do" },
                ["XD"] = new List<string>() { "#re" },
                ["XE"] = new List<string>() { "#mi" },
                ["XG"] = new List<string>() { "#sol" },
                ["XA"] = new List<string>() { "#la" },
                ["XB"] = new List<string>() { "#si" },
                ["#C"] = new List<string>() { "do" },
                ["#F"] = new List<string>() { "fa" },
                ["C"] = new List<string>() { "bdo" },
                ["D"] = new List<string>() { "bre" },
                ["E"] = new List<string>() { "bmi" },
                ["F"] = new List<string>() { "bfa" },
                ["G"] = new List<string>() { "bsol" },
                ["A"] = new List<string>() { "bla" },
                ["B"] = new List<string>() { "bsi" },
                ["bC"] = new List<string>() { "bbdo" },
                ["bD"] = new List<string>() { "bbre" },
                ["bE"] = new List<string>() { "bbmi" },
                ["bF"] = new List<string>() { "bbfa" },
                ["bG"] = new List<string>() { "bbsol" },
                ["bA"] = new List<string>() { "bbla" },
                ["bB"] = new List<string>() { "bbsi" }
            },
            [Model.KeySigType.Flat1] = new Dictionary<string, List<string>>()
            {
                ["XF"] = new List<string>() { "Xdo" },
                ["XG"] = new List<string>() { "Xre" },
                ["XA"] = new List<string>() { "Xmi" },
                ["#B"] = new List<string>() { "Xfa" },
                ["XC"] = new List<string>() { "Xsol" },
                ["XD"] = new List<string>() { "Xla" },
                ["XE"] = new List<string>() { "Xsi" },
                ["#F"] = new List<string>() { "#do" },
                ["#G"] = new List<string>() { "#re" },
                ["#A"] = new List<string>() { "#mi" },
                ["B"] = new List<string>() { "#fa" },
                ["#C"] = new List<string>() { "#sol" },
                ["#D"] = new List<string>() { "#la" },
                ["#E"] = new List<string>() { "#si" },
                ["F"] = new List<string>() { "do" },
                ["G"] = new List<string>() { "re" },
                ["A"] = new List<string>() { "mi" },
                ["bB"] = new List<string>() { "fa" },
                ["C"] = new List<string>() { "sol" },
                ["D"] = new List<string>() { "la" },
                ["E"] = new List<string>() { "si" },
                ["bF"] = new List<string>() { "bdo" },
                ["bG"] = new List<string>() { "bre" },
                ["bA"] = new List<string>() { "bmi", "bbfa" },
                ["bbB"] = new List<string>() { "bfa" },
                ["bC"] = new List<string>() { "bsol" },
                ["bD"] = new List<string>() { "bla" },
                ["bE"] = new List<string>() { "bsi" },
                ["bbF"] = new List<string>() { "bbdo" },
                ["bbG"] = new List<string>() { "bbre" },
                ["bbA"] = new List<string>() { "bbmi" },
                ["bbC"] = new List<string>() { "bbsol" },
                ["bbD"] = new List<string>() { "bbla" },
                ["bbE"] = new List<string>() { "bbsi" }
            },
            [Model.KeySigType.Flat2] = new Dictionary<string, List<string>>()
            {
                ["#B"] = new List<string>() { "Xdo" },
                ["XC"] = new List<string>() { "Xre" },
                ["XD"] = new List<string>() { "Xmi" },
                ["#E"] = new List<string>() { "Xfa" },
                ["XF"] = new List<string>() { "Xsol" },
                ["XG"] = new List<string>() { "Xla" },
                ["XA"] = new List<string>() { "Xsi" },
                ["B"] = new List<string>() { "#do" },
                ["#C"] = new List<string>() { "#re" },
                ["#D"] = new List<string>() { "#mi" },
                ["E"] = new List<string>() { "#fa" },
                ["#F"] = new List<string>() { "#sol" },
                ["#G"] = new List<string>() { "#la" },
                ["#A"] = new List<string>() { "#si" },
                ["bB"] = new List<string>() { "do" },
                ["C"] = new List<string>() { "re" },
                ["D"] = new List<string>() { "mi" },
                ["bE"] = new List<string>() { "fa" },
                ["F"] = new List<string>() { "sol" },
                ["G"] = new List<string>() { "la" },
                ["A"] = new List<string>() { "si" },
                ["bbB"] = new List<string>() { "bdo" },
                ["bC"] = new List<string>() { "bre" },
                ["bD"] = new List<string>() { "bmi", "bbfa" },
                ["bbE"] = new List<string>() { "bfa" },
                ["bF"] = new List<string>() { "bsol" },
                ["bG"] = new List<string>() { "bla" },
                ["bA"] = new List<string>() { "bsi", "bbdo" },
                ["bbC"] = new List<string>() { "bbre" },
                ["bbD"] = new List<string>() { "bbmi" },
                ["bbF"] = new List<string>() { "bbsol" },
                ["bbG"] = new List<string>() { "bbla" },
                ["bbA"] = new List<string>() { "bbsi" }
            },
            [Model.KeySigType.Flat3] = new Dictionary<string, List<string>>()
            {
                ["#E"] = new List<string>() { "Xdo" },
                ["XF"] = new List<string>() { "Xre" },
                ["XG"] = new List<string>() { "Xmi" },
                ["#A"] = new List<string>() { "Xfa" },
                ["#B"] = new List<string>() { "Xsol" },
                ["XC"] = new List<string>() { "Xla" },
                ["XD"] = new List<string>() { "Xsi" },
                ["E"] = new List<string>() { "#do" },
                ["#F"] = new List<string>() { "#re" },
                ["#G"] = new List<string>() { "#mi" },
                ["A"] = new List<string>() { "#fa" },
                ["B"] = new List<string>() { "#sol" },
                ["#C"] = new List<string>() { "#la" },
                ["#D"] = new List<string>() { "#si" },
                ["bE"] = new List<string>() { "do" },
                ["F"] = new List<string>() { "re" },
                ["G"] = new List<string>() { "mi" },
                ["bA"] = new List<string>() { "fa", "bbsol" },
                ["bB"] = new List<string>() { "sol" },
                ["C"] = new List<string>() { "la" },
                ["D"] = new List<string>() { "si" },
                ["bbE"] = new List<string>() { "bdo" },
                ["bF"] = new List<string>() { "bre" },
                ["bG"] = new List<string>() { "bmi", "bbfa" },
                ["bbA"] = new List<string>() { "bfa" },
                ["bbB"] = new List<string>() { "bsol" },
                ["bC"] = new List<string>() { "bla" },
                ["bD"] = new List<string>() { "bsi", "bbdo" },
                ["bbF"] = new List<string>() { "bbre" },
                ["bbG"] = new List<string>() { "bbmi" },
                ["bbC"] = new List<string>() { "bbla" },
                ["bbD"] = new List<string>() { "bbsi" }
            },
            [Model.KeySigType.Flat4] = new Dictionary<string, List<string>>()
            {
                ["#A"] = new List<string>() { "Xdo" },
                ["#B"] = new List<string>() { "Xre" },
                ["XC"] = new List<string>() { "Xmi" },
                ["#D"] = new List<string>() { "Xfa" },
                ["#E"] = new List<string>() { "Xsol" },
                ["XF"] = new List<string>() { "Xla" },
                ["XG"] = new List<string>() { "Xsi" },
                ["A"] = new List<string>() { "#do" },
                ["B"] = new List<string>() { "#re" },
                ["#C"] = new List<string>() { "#mi" },
                ["D"] = new List<string>() { "#fa" },
                ["E"] = new List<string>() { "#sol" },
                ["#F"] = new List<string>() { "#la" },
                ["#G"] = new List<string>() { "#si" },
                ["bA"] = new List<string>() { "do", "bbre" },
                ["bB"] = new List<string>() { "re" },
                ["C"] = new List<string>() { "mi" },
                ["bD"] = new List<string>() { "fa", "bbsol" },
                ["bE"] = new List<string>() { "sol" },
                ["F"] = new List<string>() { "la" },
                ["G"] = new List<string>() { "si" },
                ["bbA"] = new List<string>() { "bdo" },
                ["bbB"] = new List<string>() { "bre" },
                ["bC"] = new List<string>() { "bmi", "bbfa" },
                ["bbD"] = new List<string>() { "bfa" },
                ["bbE"] = new List<string>() { "bsol" },
                ["bF"] = new List<string>() { "bla" },
                ["bG"] = new List<string>() { "bsi", "bbdo" },
                ["bbC"] = new List<string>() { "bbmi" },
                ["bbF"] = new List<string>() { "bbla" },
                ["bbG"] = new List<string>() { "bbsi" }
            },
            [Model.KeySigType.Flat5] = new Dictionary<string, List<string>>()
            {
                ["#D"] = new List<string>() { "Xdo" },
                ["#E"] = new List<string>() { "Xre" },
                ["XF"] = new List<string>() { "Xmi" },
                ["#G"] = new List<string>() { "Xfa" },
                ["#A"] = new List<string>() { "Xsol" },
                ["#B"] = new List<string>() { "Xla" },
                ["XC"] = new List<string>() { "Xsi" },
                ["D"] = new List<string>() { "#do" },
                ["E"] = new List<string>() { "#re" },
                ["#F"] = new List<string>() { "#mi" },
                ["G"] = new List<string>() { "#fa" },
                ["A"] = new List<string>() { "#sol" },
                ["B"] = new List<string>() { "#la" },
                ["#C"] = new List<string>() { "#si" },
                ["bD"] = new List<string>() { "do", "bbre" },
                ["bE"] = new List<string>() { "re" },
                ["F"] = new List<string>() { "mi" },
                ["bG"] = new List<string>() { "fa", "bbsol" },
                ["bA"] = new List<string>() { "sol", "bbla" },
                ["bB"] = new List<string>() { "la" },
                ["C"] = new List<string>() { "si" },
                ["bbD"] = new List<string>() { "bdo" },
                ["bbE"] = new List<string>() { "bre" },
                ["bF"] = new List<string>() { "bmi", "bbfa" },
                ["bbG"] = new List<string>() { "bfa" },
                ["bbA"] = new List<string>() { "bsol" },
                ["bbB"] = new List<string>() { "bla" },
                ["bC"] = new List<string>() { "bsi", "bbdo" },
                ["bbF"] = new List<string>() { "bbmi" },
                ["bbC"] = new List<string>() { "bbsi" }
            },
            [Model.KeySigType.Flat6] = new Dictionary<string, List<string>>()
            {
                ["#G"] = new List<string>() { "Xdo" },
                ["#A"] = new List<string>() { "Xre" },
                ["#B"] = new List<string>() { "Xmi" },
                ["#C"] = new List<string>() { "Xfa" },
                ["#D"] = new List<string>() { "Xsol" },
                ["#E"] = new List<string>() { "Xla" },
                ["XF"] = new List<string>() { "Xsi" },
                ["G"] = new List<string>() { "#do" },
                ["A"] = new List<string>() { "#re" },
                ["B"] = new List<string>() { "#mi" },
                ["C"] = new List<string>() { "#fa" },
                ["D"] = new List<string>() { "#sol" },
                ["E"] = new List<string>() { "#la" },
                ["#F"] = new List<string>() { "#si" },
                ["bG"] = new List<string>() { "do", "bbre" },
                ["bA"] = new List<string>() { "re", "bbmi" },
                ["bB"] = new List<string>() { "mi" },
                ["bC"] = new List<string>() { "fa", "bbsol" },
                ["bD"] = new List<string>() { "sol", "bbla" },
                ["bE"] = new List<string>() { "la", "bbsi" },
                ["F"] = new List<string>() { "si" },
                ["bbG"] = new List<string>() { "bdo" },
                ["bbA"] = new List<string>() { "bre" },
                ["bbB"] = new List<string>() { "bmi", "bbfa" },
                ["bbC"] = new List<string>() { "bfa" },
                ["bbD"] = new List<string>() { "bsol" },
                ["bbE"] = new List<string>() { "bla" },
                ["bF"] = new List<string>() { "bsi", "bbdo" }
            },
            [Model.KeySigType.Flat7] = new Dictionary<string, List<string>>()
            {
                ["#C"] = new List<string>() { "Xdo" },
                ["#D"] = new List<string>() { "Xre" },
                ["#E"] = new List<string>() { "Xmi" },
                ["#F"] = new List<string>() { "Xfa" },
                ["#G"] = new List<string>() { "Xsol" },
                ["#A"] = new List<string>() { "Xla" },
                ["#B"] = new List<string>() { "Xsi" },
                ["C"] = new List<string>() { "#do" },
                ["D"] = new List<string>() { "#re" },
                ["E"] = new List<string>() { "#mi" },
                ["F"] = new List<string>() { "#fa" },
                ["G"] = new List<string>() { "#sol" },
                ["A"] = new List<string>() { "#la" },
                ["B"] = new List<string>() { "#si" },
                ["bC"] = new List<string>() { "do", "bbre" },
                ["bD"] = new List<string>() { "re", "bbmi" },
                ["bE"] = new List<string>() { "mi" },
                ["bF"] = new List<string>() { "fa", "bbsol" },
                ["bG"] = new List<string>() { "sol", "bbla" },
                ["bA"] = new List<string>() { "la", "bbsi" },
                ["bB"] = new List<string>() { "si" },
                ["bbC"] = new List<string>() { "bdo" },
                ["bbD"] = new List<string>() { "bre" },
                ["bbE"] = new List<string>() { "bmi", "bbfa" },
                ["bbF"] = new List<string>() { "bfa" },
                ["bbG"] = new List<string>() { "bsol" },
                ["bbA"] = new List<string>() { "bla" },
                ["bbB"] = new List<string>() { "bsi", "bbdo" }
            },
            [Model.KeySigType.Sharp0] = new Dictionary<string, List<string>>()
            {
                ["XC"] = new List<string>() { "Xdo" },
                ["XD"] = new List<string>() { "Xre" },
                ["XE"] = new List<string>() { "Xmi" },
                ["XF"] = new List<string>() { "Xfa" },
                ["XG"] = new List<string>() { "Xsol" },
                ["XA"] = new List<string>() { "Xla" },
                ["XB"] = new List<string>() { "Xsi" },
                ["#C"] = new List<string>() { "#do" },
                ["#D"] = new List<string>() { "#re" },
                ["#E"] = new List<string>() { "#mi" },
                ["#F"] = new List<string>() { "#fa" },
                ["#G"] = new List<string>() { "#sol" },
                ["#A"] = new List<string>() { "#la" },
                ["#B"] = new List<string>() { "#si" },
                ["C"] = new List<string>() { "do" },
                ["D"] = new List<string>() { "re" },
                ["E"] = new List<string>() { "mi" },
                ["F"] = new List<string>() { "fa" },
                ["G"] = new List<string>() { "sol" },
                ["A"] = new List<string>() { "la" },
                ["B"] = new List<string>() { "si" },
                ["bC"] = new List<string>() { "bdo" },
                ["bD"] = new List<string>() { "bre" },
                ["bE"] = new List<string>() { "bmi" },
                ["bF"] = new List<string>() { "bfa" },
                ["bG"] = new List<string>() { "bsol" },
                ["bA"] = new List<string>() { "bla" },
                ["bB"] = new List<string>() { "bsi" },
                ["bbC"] = new List<string>() { "bbdo" },
                ["bbD"] = new List<string>() { "bbre" },
                ["bbE"] = new List<string>() { "bbmi" },
                ["bbF"] = new List<string>() { "bbfa" },
                ["bbG"] = new List<string>() { "bbsol" },
                ["bbA"] = new List<string>() { "bbla" },
                ["bbB"] = new List<string>() { "bbsi" }
            },
        };

        /// <summary>
        /// 升降符号转为文本
        /// </summary>
        public static string ToText(this Model.NoteAccidentalMode accidentalMode)
        {
            // Default and ForceNatural fall through to break without assigning, so for them the
            // result stays this empty string. A natural therefore carries no prefix, which matches
            // the bare-letter spelling keys such as "C" in KeySigSingNameDictionary, where Sharp0
            // maps "C" to "do".
            string text = string.Empty;
            // Each listed mode maps to exactly one prefix. A value outside the listed members, for
            // example an int cast to NoteAccidentalMode, reaches the default branch and throws
            // instead of returning an empty string.
            switch (accidentalMode)
            {
                // Default and ForceNatural share one branch, so the returned text cannot tell them
                // apart; code that must distinguish them has to inspect the mode value itself.
                case Model.NoteAccidentalMode.Default:
                case Model.NoteAccidentalMode.ForceNatural:
                    break;
                // A single sharp becomes "#". Followed by step F it gives "#F", which Sharp0 maps
                // to "#fa" and Sharp1 maps to "si", because in that table "G" is "do".
                case Model.NoteAccidentalMode.ForceSharp:
                    text = "#";
                    break;
                // A double sharp is written as a capital X. Step letters run only from A to G, so
                // a leading X cannot be mistaken for a step. Sharp0 maps "XC" to "Xdo".
                case Model.NoteAccidentalMode.DoubleSharp:
                    text = "X";
                    break;
                // The flat prefix is a lowercase b, while the step letter B is uppercase, so "bB"
                // reads as B with a flat. Dictionary keys compare case-sensitively with the
                // default comparer, so the case of each character matters on lookup; Sharp0 maps
                // "bB" to "bsi".
                case Model.NoteAccidentalMode.ForceFlat:
                    text = "b";
                    break;
                // A double flat is two characters, so prefixes are zero, one or two characters
                // long and the spelling keys end with the step letter. For example "bbB" under
                // Sharp0 gives "bbsi".
                case Model.NoteAccidentalMode.FlatFlat:
                    text = "bb";
                    break;
                // The message is fixed and does not include the rejected mode value, unlike the
                // exception thrown by GetGroupName.
                default:
                    throw new ApplicationException("错误的升降符号");
            }
            // Natural modes return the empty string rather than null, so the result can be
            // concatenated with a step letter directly.
            return text;
        }

        /// <summary>
        /// 根据八度值取得音组名称
        /// </summary>
        public static string GetGroupName(int octave)
        {
            // Every case branch assigns groupName and the default branch throws, so C# definite
            // assignment is satisfied without an initial value.
            string groupName;
            // Octaves 0 through 8 map one-to-one onto nine pitch groups from low to high. The 大字
            // numbers grow as the octave falls and the 小字 numbers grow as it rises; for example
            // octave 5 gives 小字二组 and octave 1 gives 大字一组.
            switch (octave)
            {
                // Octave 0 is the lowest accepted value and gets the largest 大字 number, because
                // that numbering counts downward from 大字组.
                case 0:
                    groupName = "大字二组";
                    break;
                case 1:
                    groupName = "大字一组";
                    break;
                // Octave 2 is the unnumbered 大字组, from which the numbered 大字 groups below it are
                // counted.
                case 2:
                    groupName = "大字组";
                    break;
                // Octave 3 is the unnumbered 小字组, and the numbered 小字 groups above it count upward
                // from here.
                case 3:
                    groupName = "小字组";
                    break;
                // Octave 4 maps to 小字一组, the group that holds middle C in this naming scheme.
                case 4:
                    groupName = "小字一组";
                    break;
                case 5:
                    groupName = "小字二组";
                    break;
                case 6:
                    groupName = "小字三组";
                    break;
                case 7:
                    groupName = "小字四组";
                    break;
                // Octave 8 is the highest accepted value and the top of the numbered 小字 sequence.
                case 8:
                    groupName = "小字五组";
                    break;
                // Negative octaves and any octave above 8 land here.
                default:
                    // The exception names the octave parameter and puts the rejected value in its
                    // message, so octave 9 produces a message ending in 9.
                    throw new ArgumentOutOfRangeException(nameof(octave), string.Format("无法识别的Octave值:{0}", octave));
            }
            // A non-empty group name is returned for every accepted octave, so callers need not
            // check for null.
            return groupName;
        }
    }
}
