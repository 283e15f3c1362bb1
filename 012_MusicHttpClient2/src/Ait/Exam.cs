/*
 * Defines JSON shapes for Newtonsoft: an exam record whose wire names, such as examId and state,
 * differ from its C# property names, and a subject choice pair built from an id and a title.
 */
using Newtonsoft.Json;
using System;

namespace Music.HttpClient2.Ait
{
	public class Exam
	{
		[JsonProperty(PropertyName = "examId")]
		public string Id { get; set; }
		[JsonProperty(PropertyName = "name")]
		public string Name { get; set; }
		/// <summary>
		/// Nullable, so a missing or null time in the JSON stays null instead of becoming
		/// DateTime.MinValue.
		/// </summary>
		[JsonProperty(PropertyName = "beginTime")]
		public DateTime? BeginTime { get; set; }
		[JsonProperty(PropertyName = "endTime")]
		public DateTime? EndTime { get; set; }
		[JsonProperty(PropertyName = "teacherId")]
		public string TeacherId { get; set; }

		[JsonProperty(PropertyName = "state")]
		public ExamStatus Status { get; set; }

	}
	public class ExamChooseVo
    {
        public ExamChooseVo(string id, string title)
        {
			this.Id = id;
			this.Title = title;
        }

		[JsonProperty(PropertyName = "subjectId")]
		public string Id { get; set; }
		[JsonProperty(PropertyName = "subjectName")]
		public string Title { get; set; }
	}
}
