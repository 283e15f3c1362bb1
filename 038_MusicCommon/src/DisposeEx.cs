using System;
using System.Linq;
using System.Windows;
using System.Windows.Data;

namespace Music.Common
{
    public static class DisposeEx
    {
        /// <summary>
        /// 释放对象:界面元素清除自身及逻辑子元素上的全部绑定,并不再需要终结
        /// </summary>
        public static void Dispose(object obj)
        {
            if (obj == null) return;
            if (obj is DependencyObject dependencyObject)
            {
                BindingOperations.ClearAllBindings(dependencyObject);
                foreach (var child in LogicalTreeHelper.GetChildren(dependencyObject).OfType<DependencyObject>())
                    Dispose(child);
            }
            GC.SuppressFinalize(obj);
        }
    }
}
