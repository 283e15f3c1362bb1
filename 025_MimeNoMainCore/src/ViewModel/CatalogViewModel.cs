/*
 * Wraps a catalogue entry as a bindable object. The second constructor copies each field of a
 * Catalogue, and each setter raises a change notification only when the value really differs.
 * Feature and TeachForm have no storage of their own. They are recomputed from Name by matching it
 * against enum descriptions, so the Name setter also announces them.
 */
using System;
using Music.Common;
using Music.HttpClient2.Classroom;
using MimeNo.Utilities.Enum;
using WpfFrame;


namespace MimeNo.MainCore.ViewModel
{
    /// <summary>
    /// 一个教材数据模型
    /// </summary>
    public class CatalogViewModel : NotificationObject
    {
        /// <summary>
        /// 默认构造函数
        /// </summary>
        public CatalogViewModel()
        {
        }

        /// <summary>
        /// 根据框架类型的实体类型构造视图模型类型
        /// </summary>
        /// <param name="catalogue"></param>
        public CatalogViewModel(Catalogue catalogue)
        {
            // Assignments go through the property setters, so PropertyChanged is raised for each
            // field during construction, though no handler can be attached yet.
            Id = catalogue.Id;
            Name = catalogue.Name;
            Level = catalogue.Level;
            Module = catalogue.Module;
            Type = catalogue.Type;
            FileId = catalogue.FileId;
            ParentId = catalogue.ParentId;
            Child = catalogue.Child;
        }

        /// <summary>
        /// 当前目录的id
        /// </summary>
        public string Id
        {
            get => _id;
            set
            {
                // Ordinal comparison is exact and case-sensitive: "a" and "A" count as different
                // and raise a notification.
                if (string.Equals(_id, value, StringComparison.Ordinal))
                {
                    return;
                }

                _id = value;
                OnPropertyChanged(nameof(Id));
            }
        }


        /// <summary>
        /// 当前课程类型(识谱|节奏|听赏|音准|演唱|综合)
        /// </summary>
        public FeatureTypeGroup Feature => Name.GetValueFromDescription<FeatureTypeGroup>();


        /// <summary>
        /// 本节课的教学形式
        /// </summary>
        public TeachForm TeachForm => Name.GetValueFromDescription<TeachForm>();


        /// <summary>
        /// 当前目录的中文名称，如课程名或章"节"名，如:识谱、演唱等。
        /// 如果是课名，又标记为TeachForm、Feature算法
        /// </summary>
        public string Name
        {
            get => _name;
            set
            {
                if (string.Equals(_name, value, StringComparison.Ordinal))
                {
                    return;
                }

                _name = value;
                // Feature and TeachForm depend only on Name, so bindings to them must be told to
                // re-read whenever Name changes.
                OnPropertyChanged(nameof(Feature));
                OnPropertyChanged(nameof(TeachForm));
                OnPropertyChanged(nameof(Name));
            }
        }


        /// <summary>
        /// 当前目录的级别，1|2|3|4，章|节|课|具体实现
        /// </summary>
        public int? Level
        {
            get => _level;
            set
            {
                // Compares through the Level getter, which just returns _level. object.Equals on
                // the nullable values treats null and null as equal, and null and 1 as different.
                if (Equals(Level, value))
                {
                    return;
                }

                _level = value;
                OnPropertyChanged(nameof(Level));
            }
        }


        /// <summary>
        /// 是否是某一品类课程
        /// </summary>
        public bool? Module
        {
            get => _module;
            set
            {
                // Same comparison as Level: null versus false counts as a change and raises a
                // notification.
                if (Equals(Module, value))
                {
                    return;
                }

                _module = value;
                OnPropertyChanged(nameof(Module));
            }
        }


        /// <summary>
        /// 当前类型:level1
        /// </summary>
        public string Type
        {
            get => _type;
            set
            {
                if (string.Equals(_type, value, StringComparison.Ordinal))
                {
                    return;
                }

                _type = value;
                OnPropertyChanged(nameof(Type));
            }
        }


        /// <summary>
        /// 关联的文件id
        /// </summary>
        public string FileId
        {
            get => _fileId;
            set
            {
                if (string.Equals(_fileId, value, StringComparison.Ordinal))
                {
                    return;
                }

                _fileId = value;
                OnPropertyChanged(nameof(FileId));
            }
        }

        /// <summary>
        /// 当前教学资源的父级id.为""时表示"一级目录存放处"
        /// </summary>
        public string ParentId
        {
            get => _parentId;
            set
            {
                if (string.Equals(_parentId, value, StringComparison.Ordinal))
                {
                    return;
                }

                _parentId = value;
                OnPropertyChanged(nameof(ParentId));
            }
        }


        /// <summary>
        /// 已经装载好的目录数据
        /// </summary>
        public TeachFileSet? Child
        {
            get => _child;
            set
            {
                // object.Equals decides, so whatever equality TeachFileSet defines controls
                // whether a new value raises a notification.
                if (Equals(_child, value))
                {
                    return;
                }

                _child = value;
                OnPropertyChanged(nameof(Child));
            }
        }

        /// <summary>
        /// With the default constructor every field stays null until set, so Id, Name, Type, FileId
        /// and ParentId read as null rather than empty.
        /// </summary>
        private string _id;

        private string _name;
        private int? _level;
        private bool? _module;
        private string _type;

        private string _fileId;
        private string _parentId;
        private TeachFileSet? _child;
    }
}
