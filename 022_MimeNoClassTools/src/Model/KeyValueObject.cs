namespace MimeNo.ClassTools.Model
{
    /// <summary>
    /// 调号选项: the key signature value, its name, and whether it is chosen
    /// </summary>
    public class KeyValueObject
    {
        public int Key { get; set; }

        public string Value { get; set; }

        public bool IsChecked { get; set; }
    }
}
