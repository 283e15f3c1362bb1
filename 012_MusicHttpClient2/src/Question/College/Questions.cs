/*
 * Result of GetAllQuestions: the returned items, and Total as reported separately by the server.
 */
using System.Collections.Generic;
using Newtonsoft.Json;

namespace Music.HttpClient2.Question.College
{
    public class Questions
    {
        [JsonProperty(PropertyName = "items")]
        public List<Question> QuestionsList { get; set; }
        [JsonProperty(PropertyName = "total")]
        public int Total { get; set; }
    }
}
