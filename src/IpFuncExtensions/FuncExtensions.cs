/*
 * Extension helpers for casting, membership tests, bulk adding, iteration with or without an
 * index, joining sequences into text, walking a tree and reading one bit of a byte. Most of them
 * forward to LINQ, Array or string methods. MakeLines builds on MakeString, which relies on
 * WrapIfNotEmpty, and the two Recurse methods walk a hierarchy lazily through a child selector
 * supplied by the caller. No state is shared between calls.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace IpFuncExtensions
{
    public static class FuncExtensions
    {
        /// <summary>
        /// A direct cast rather than a conversion: a mismatched type throws InvalidCastException.
        /// </summary>
        public static T To<T>(this object value)
        {
            return (T) value;
        }

        public static bool IsIn<T>(this T item, IEnumerable<T> enumerable)
        {
            return enumerable.Contains(item);
        }

        public static bool IsIn<T>(this T item, params T[] objects)
        {
            return objects.Contains(item);
        }

        public static void AddRange<T>(this ICollection<T> collection, params T[] other)
        {
            foreach (var t in other)
                collection.Add(t);
        }

        public static void AddRange<T>(this ICollection<T> collection, IEnumerable<T> other)
        {
            foreach (var el in other)
                collection.Add(el);
        }

        public static bool IsEmpty<T>(this IEnumerable<T> enumerable)
        {
            // Reads at most one element, so a lazy or infinite sequence is not walked through, and
            // the using block disposes the enumerator.
            using (var enumerator = enumerable.GetEnumerator())
                return !enumerator.MoveNext();
        }

        public static void ForEach<T>(this T[] array, Action<T> action)
        {
            Array.ForEach(array, action);
        }

        public static void ForEach<T>(this IEnumerable<T> target, Action<T> action)
        {
            foreach (var element in target)
                action(element);
        }

        public static void ForEach<T>(this IEnumerable<T> target, Action<T, int> invoker)
        {
            // The index starts at 0 and rises by one for each element in the order they are
            // enumerated.
            var i = 0;
            foreach (var element in target)
                invoker(element, i++);
        }

        public static int IndexOf<T>(this T[] array, T value)
        {
            return Array.IndexOf(array, value);
        }

        public static bool IsNullOrEmpty(this string value)
        {
            return string.IsNullOrEmpty(value);
        }

        public static string MakeString<T>(this IEnumerable<T> enumerable, string separator, string prefix = null, string suffix = null)
        {
            var content = string.Join(separator, enumerable);

            return WrapIfNotEmpty(content, prefix, suffix);
        }

        /// <summary>
        /// A null or empty content comes back unchanged, so an empty sequence never gets a prefix
        /// or suffix: ["a","b"] with ", ", "[", "]" gives "[a, b]", while [] gives "".
        /// </summary>
        static string WrapIfNotEmpty(string str, string prefix, string suffix)
        {
            if (string.IsNullOrEmpty(str))
                return str;

            if (!string.IsNullOrEmpty(prefix))
                str = prefix + str;

            if (!string.IsNullOrEmpty(suffix))
                str += suffix;

            return str;
        }

        public static string MakeLines<T>(this IEnumerable<T> enumerable, string separator = null, string prefix = null, string suffix = null)
        {
            // The given separator is kept and a newline is added after it: separator "," on [1,2]
            // gives "1," + NewLine + "2".
            separator = !string.IsNullOrEmpty(separator)
                ? separator + Environment.NewLine
                : Environment.NewLine;

            return enumerable.MakeString(separator, prefix, suffix);
        }

        /// <summary>
        /// Pre-order traversal, where each element is yielded before its descendants;
        /// childrenSelector must return a sequence for every element, even a leaf.
        /// </summary>
        public static IEnumerable<T> RecurseDepthFirst<T>(this IEnumerable<T> enumerable, Func<T, IEnumerable<T>> childrenSelector)
        {
            foreach (var elem in enumerable)
            {
                yield return elem;

                foreach (var child in childrenSelector(elem).RecurseDepthFirst(childrenSelector))
                    yield return child;
            }
        }

        /// <summary>
        /// Level order: it yields every element of the current level while gathering their
        /// children, then repeats with those children and stops at the first level that has no
        /// children.
        /// </summary>
        public static IEnumerable<T> RecurseBreadthFirst<T>(this IEnumerable<T> enumerable, Func<T, IEnumerable<T>> childrenSelector)
        {
            while (true)
            {
                var nextLevel = new List<T>();

                foreach (var elem in enumerable)
                {
                    yield return elem;

                    nextLevel.AddRange(childrenSelector(elem));
                }

                if (!nextLevel.Any())
                    yield break;

                enumerable = nextLevel;
            }
        }

        public static bool GetBit(this byte b, int bitNumber)
        {
            // Bit 0 is the least significant bit. For b = 6 (binary 110) and bitNumber 1, 6 >> 1 =
            // 3 and 3 % 2 = 1, so the result is true.
            return (b >> bitNumber) % 2 == 1;
        }
    }
}
