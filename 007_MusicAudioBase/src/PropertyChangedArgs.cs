/*
 * Event arguments carrying a property's previous and new value of type T; the parameterless
 * constructor leaves both at default(T) until a caller sets them.
 */
using System;

namespace Music.AudioBase
{
    /// <summary>
    /// 属性修改事件参数
    /// </summary>
    /// <typeparam name="T"></typeparam>
    public class PropertyChangedArgs<T> : EventArgs
    {
        public PropertyChangedArgs()
        {
        }

        public PropertyChangedArgs(T oldValue, T newValue)
        {
            OldValue = oldValue;
            NewValue = newValue;
        }

        /// <summary>
        /// 属性旧的值
        /// </summary>
        public T OldValue { get; set; }

        /// <summary>
        /// 属性新的值
        /// </summary>
        public T NewValue { get; set; }
    }
}
