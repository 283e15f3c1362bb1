/*
 * Flattens a college Question into a model made only of public fields. The constructor copies each
 * scalar value straight across and rebuilds knowledges as a comma-joined string of knowledge
 * numbers. It maps each option to a ChoiceMo and packs the standard answer into an AnswerMo.
 * Nothing is validated: values that are null on the question stay null here, except in the cases
 * noted in the constructor.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Music.HttpClient2.Question.College
{
    /// <summary>
    /// Internal, since it has no access modifier. It is built only through its one constructor,
    /// which needs a non-null question because it reads question.Id at once.
    /// </summary>
    class CollegeQuestionSaveMo
    {
        public string id;
        public string analysis;
        public int? delay;
        public float? difficulty;
        public float? discrimination;
        public int? estimatetime;
        public string examField;
        public string explaine;
        public int? groupnum;
        public string quality;
        public bool? whetherPlayDebugPitch;
        public string mainChord;
        public string prepareBeat;
        public int? sightSingPrepareBeat;
        public string standardNote;
        public string startNote;
        public string chordDecomposition;
        public int? limitTime;
        public int? playnum;
        public bool? whetherInterval;
        public int? interval;
        public int? prepareTime;
        public string questionType;
        public float? reliability;
        public float? score;
        public string secretLevel;
        public string payLevel;
        public string subjectType;
        public int? tempo;
        public string title;
        public string fileId;
        public string templateFileId;
        public string tune;
        public float? validity;
        /// <summary>
        /// Comma-joined knowledge numbers derived from Question.KnowledgeDetails; the question's
        /// own Knowledges string is not copied.
        /// </summary>
        public string knowledges;
        public List<ChoiceMo> choices;
        /// <summary>
        /// Always set by the constructor, even when both answer values are null.
        /// </summary>
        public AnswerMo answer;
        public string questionKind;
        public int? year;
        public string area;
        public int? num;
        public string version;
        public string countryType;
        public string useType;
        public string fileAppendixId;
        public string shortAnswerOptionFileIds;
        public string audioFileId;

        public class AnswerMo
        {
            public string content;
            public string fileUrl;
        }

        public class ChoiceMo
        {
            public string content;
            public string fileUrl;
            public bool? whetherTrue;
        }

        /// <summary>
        /// Nine Question properties are not carried over: SoundFileName, AnswerType, ExampleLable,
        /// Knowledges, PresentType, RealAnswerPercent, StandardOption, TemplateFileUrl and
        /// WhetherChecked.
        /// </summary>
        public CollegeQuestionSaveMo(Question question)
        {
            id = question.Id;
            analysis = question.Analysis;
            delay = question.Delay;
            // Question.Difficulty is a plain float, so this nullable copy is never null, and an
            // absent difficulty arrives as 0.
            difficulty = question.Difficulty;
            discrimination = question.Discrimination;
            estimatetime = question.Estimatetime;
            examField = question.ExamField;
            explaine = question.Explaine;
            groupnum = question.GroupNum;
            quality = question.Quality;
            whetherPlayDebugPitch = question.WhetherPlayDebugPitch;
            mainChord = question.MainChord;
            prepareBeat = question.PrepareBeat;
            sightSingPrepareBeat = question.SightSingPrepareBeat;
            standardNote = question.StandardNote;
            startNote = question.StartNote;
            chordDecomposition = question.ChordDecomposition;
            limitTime = question.LimitTime;
            playnum = question.Playnum;
            whetherInterval = question.WhetherInterval;
            interval = question.Interval;
            prepareTime = question.PrepareTime;
            questionType = question.QuestionType;
            reliability = question.Reliability;
            score = question.Score;
            secretLevel = question.SecretLevel;
            payLevel = question.PayLevel;
            subjectType = question.SubjectType;
            tempo = question.Tempo;
            title = question.Title;
            fileId = question.FileId;
            templateFileId = question.TemplateFileId;
            tune = question.Tune;
            validity = question.Validity;
            // Null detail entries are skipped, but a detail whose No is null still adds an empty
            // item. For example, details "3", a null entry, one with a null No, and "5" give
            // "3,,5". KnowledgeDetails itself must not be null, because the LINQ query throws
            // ArgumentNullException on a null source. An empty list gives an empty string.
            knowledges = string.Join(",",
                from v in question.KnowledgeDetails where v != null
                select v.No);
            // A null Options list leaves choices null rather than empty. A null option still
            // yields a ChoiceMo whose three fields are all null. Otherwise whetherTrue comes from
            // the option's plain bool, so it is never null.
            choices = question.Options?.Select(c =>
                    new ChoiceMo()
                    {
                        content = c?.Content,
                        fileUrl = c?.FileUrl,
                        whetherTrue = c?.WhetherTrue,
                    })
                .ToList();
            // The answer's fileUrl slot is filled from StandardAnswerOptionId, not from a file URL
            // property.
            answer = new AnswerMo
            {
                content = question.StandardAnswer,
                fileUrl = question.StandardAnswerOptionId,
            };
            questionKind = question.QuestionKind;
            year = question.Year;
            area = question.Area;
            num = question.Num;
            version = question.Version;
            countryType = question.CountryType;
            useType = question.UseType;
            fileAppendixId = question.FileAppendixId;
            shortAnswerOptionFileIds = question.ShortAnswerOptionFileIds;
            audioFileId = question.AudioFileId;
        }
    }
}
