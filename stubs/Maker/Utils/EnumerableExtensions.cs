// Stand-in for the maker's common utilities (collection helpers): not the real product.
using System;
using System.Collections.Generic;

namespace Nano.Utils.Common.Collections
{
    public static class EnumerableExtensions
    {
        public static void ForEach<T>(this IEnumerable<T> items, Action<T> action)
        {
            foreach (var item in items)
            {
                action(item);
            }
        }
    }
}
