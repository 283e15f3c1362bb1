/*
 * Declares the JSON shapes of catalogue nodes returned by CatalogClient; nodes point to their
 * parent through ParentId, and each node's teaching file Ids are grouped in a TeachFileSet.
 */
using System.Collections.Generic;
using Newtonsoft.Json;

namespace Music.HttpClient2.Classroom
{
    /// <summary>
    /// Catalogues arrive as flat lists, and any hierarchy has to be rebuilt from ParentId, since
    /// Child holds file Ids rather than sub-nodes.
    /// </summary>
    public class Catalogue
    {

        /// <summary>
        /// 目录Id
        /// </summary>
        [JsonProperty("id")]
        public string Id { get; set; }

        /// <summary>
        /// 目录名
        /// </summary>
        [JsonProperty("name")]
        public string Name { get; set; }

        /// <summary>
        /// 级别
        /// </summary>
        [JsonProperty("level")]
        public int? Level { get; set; }

        /// <summary>
        /// 课本音源文件Id
        /// </summary>
        [JsonProperty("fileId")]
        public string FileId { get; set; }
        
        /// <summary>
        /// 父节点
        /// </summary>
        [JsonProperty("parentId")]
        public string ParentId { get; set; }

        /// <summary>
        /// Nullable like Level, so a node without this key keeps null rather than false.
        /// </summary>
        [JsonProperty("module")]
        public bool? Module { get; set; }

        [JsonProperty("type")]
        public string Type { get; set; }

        [JsonProperty("child")]
        public TeachFileSet Child { get; set; }
    }

    /// <summary>
    /// ExampleFileIds is filled from the AiFiles key, and each list stays null when its key is
    /// absent.
    /// </summary>
    public class TeachFileSet
    {
        /// <summary>
        /// 内容文件Id列表
        /// </summary>
        [JsonProperty("ContentFiles")]
        public List<string> ContentFileIds { get; set; }

        /// <summary>
        /// 例子文件Id列表
        /// </summary>
        [JsonProperty("AiFiles")]
        public List<string> ExampleFileIds { get; set; }

        /// <summary>
        /// 活动文件Id列表
        /// </summary>
        [JsonProperty("ActivityFiles")]
        public List<string> ActivityFileIds { get; set; }

        /// <summary>
        /// 问题Id
        /// </summary>
        [JsonProperty("questions")]
        public List<string> QuestionIds { get; set; }
    }
}
