using Microsoft.UI.Xaml;
using Microsoft.UI.Xaml.Media;
using System.Collections.Generic;

namespace ParallaxGalleryControl
{
    public static class ViewHelper
    {

        /// <summary>
        /// 查找父级控件
        /// </summary>
        public static T FindParent<T>(this DependencyObject child)
       where T : class
        {
            //获取父项对象
            DependencyObject? parentObject = VisualTreeHelper.GetParent(child);

            //循环到末尾，跳出
            if (parentObject == null) return null;

            var parent = parentObject as T;
            if (parent != null) return parent;

            return FindParent<T>(parentObject);
        }

        /// <summary>
        /// The first descendant of the type, breadth first
        /// </summary>
        public static T FindVisualChild<T>(this DependencyObject obj) where T : DependencyObject
        {
            foreach (var child in obj.ChildrenBreadthFirst())
            {
                if (child is T found) return found;
            }
            return null;
        }

        public static IEnumerable<DependencyObject> ChildrenBreadthFirst(this DependencyObject obj, bool includeSelf = false)
        {
            if (includeSelf)
            {
                yield return obj;
            }
            Queue<DependencyObject> queue = new Queue<DependencyObject>();
            queue.Enqueue(obj);
            while (queue.Count > 0)
            {
                obj = queue.Dequeue();
                int count = VisualTreeHelper.GetChildrenCount(obj);
                for (int i = 0; i < count; i++)
                {
                    DependencyObject child = VisualTreeHelper.GetChild(obj, i);
                    yield return child;
                    queue.Enqueue(child);
                }
            }
        }
    }
}
