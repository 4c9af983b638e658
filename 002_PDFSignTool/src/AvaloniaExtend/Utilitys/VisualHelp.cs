/*
 * Adds an extension method that walks a visual's tree and gathers every descendant of a given type
 * into one list.
 */
using Avalonia;
using Avalonia.Collections;
using Avalonia.VisualTree;
using System.Linq;

namespace AvaloniaExtend.Utilitys
{
    public static class VisualHelp
    {
        /// <summary>
        /// Searches depth-first: a match is added before its own descendants, and the parent itself
        /// is never included.
        /// </summary>
        public static IAvaloniaList<T> GetChildrens<T>(this Visual parent) where T : Visual
        {
            var result = new AvaloniaList<T>();
            var visualChildrens = parent.GetVisualChildren();
            foreach (var child in visualChildrens)
            {
                if(child is T t)
                { 
                    result.Add(t);
                }

                if(child.GetVisualChildren().Any()) {  
                    result.AddRange(GetChildrens<T>(child));
                }
            }
            return result;
        }
    }
}
