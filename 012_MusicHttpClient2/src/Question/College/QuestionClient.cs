/*
 * Fetches college questions from the service and uploads them back. GetQuestion tidies the
 * returned title and option text and labels each option with a letter sequence from
 * GetColumnLetters. GetAllQuestions posts a QueryArg and returns one page with its total, and
 * UploadQuestions converts questions to CollegeQuestionSaveMo before posting them. The Async
 * methods run the synchronous ones through Task.Run.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using BaseExtensions;
using Music.Common2;
using Music.Http2;

namespace Music.HttpClient2.Question.College
{
    public class QuestionClient
    {
        private readonly ServiceUrls _serviceUrls;
        private readonly TokenBox _tokenBox;

        public QuestionClient(ServiceUrls serviceUrls, TokenBox tokenBox)
        {
            _serviceUrls = serviceUrls;
            _tokenBox = tokenBox;
        }

        public static QuestionClient Default { get; } = new QuestionClient(ServiceUrls.Default, TokenBox.Default);

        public Task<Question> GetQuestionAsync(string questionId)
        {
            return Task.Run(() => { return GetQuestion(questionId); });
        }

        public Question GetQuestion(string questionId)
        {
            var question = HttpHelper.HttpGet<Question>($"{_serviceUrls.ServiceAddress}/assist/question/college/{questionId}", _tokenBox.Token);

            // Strips newlines and then surrounding whitespace from the title; a blank title is
            // left unchanged.
            if (!string.IsNullOrWhiteSpace(question.Title)) question.Title = question.Title.Trim('\n').Trim();

            if (question.Options != null)
            {
                for (int i = 0; i < question.Options.Count; i++)
                {
                    if (!string.IsNullOrWhiteSpace(question.Options[i].Title))
                        question.Options[i].Title = question.Options[i].Title.Trim('\n').Trim();

                    // The label is appended after the title: an option at index 1 titled
                    // "\nTempo\n" becomes "Tempo", then "TempoB"; a null title turns into just
                    // "B".
                    question.Options[i].Title += GetColumnLetters(i);
                    // Content is trimmed when present; an option that arrives without content
                    // keeps its null content.
                    question.Options[i].Content = question.Options[i].Content?.Trim();
                    question.Options[i].Title = question.Options[i].Title.Trim();
                }
            }

            return question;
        }

        /// <summary>
        /// Spreadsheet-style labels for a zero-based index: 0 gives A, 25 gives Z, and 26 has div 1
        /// and mod 0, so it is GetColumnLetters(0) + "A" = "AA"; 702 gives "AAA".
        /// </summary>
        private static string GetColumnLetters(int col)
        {
            var div = col / 26;
            var mod = col % 26;

            return div > 0
                ? GetColumnLetters(div - 1) + ((char)(mod + 65)).ToString()
                : ((char)(mod + 65)).ToString();
        }


        public Task<Questions> GetAllQuestionsAsync(QueryArg queryArg)
        {
            return Task.Run(() => { return GetAllQuestions(queryArg); });
        }

        public Questions GetAllQuestions(QueryArg queryArg)
        {
            return HttpHelper.HttpPostJson<Questions>($"{_serviceUrls.ServiceAddress}/assist/question/college/all", queryArg.ToJson(), _tokenBox.Token, timeOut: 300000);
        }


        /// <summary>
        /// Enumerates questions once into a list of save models and returns the server's boolean;
        /// it has no Async twin.
        /// </summary>
        public bool UploadQuestions(IEnumerable<Question> questions)
        {
            var questionMos = questions.Select(v => new CollegeQuestionSaveMo(v)).ToList();

            return HttpHelper.HttpPostJson<bool>($"{_serviceUrls.ServiceAddress}/assist/question/college", questionMos.ToJson(), _tokenBox.Token, timeOut: 300000);
        }
    }
}
