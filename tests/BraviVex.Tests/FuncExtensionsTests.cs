/*
 * Pins down the IpFuncExtensions helpers with xUnit facts: casting and membership, list building
 * and iteration, string joining, tree walks and bit reads. Each fact builds its own small input,
 * so the facts share no state and can run in any order.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using IpFuncExtensions;
using Xunit;

namespace BraviVex.Tests
{
    public class FuncExtensionsTests
    {
        /// <summary>
        /// Minimal tree node; Children starts as an empty array, so leaves need no setup and the
        /// walks stop at them.
        /// </summary>
        private class Node
        {
            public string Name;
            public Node[] Children = new Node[0];
        }

        [Fact]
        public void ToCastsAndIsInSearches()
        {
            object boxed = 5;
            Assert.Equal(5, boxed.To<int>());
            // The expected InvalidCastException shows that To casts rather than converts: a boxed
            // int does not turn into a long.
            Assert.Throws<InvalidCastException>(() => boxed.To<long>());

            Assert.True(2.IsIn(1, 2, 3));
            Assert.False(4.IsIn(new List<int> { 1, 2, 3 }));
        }

        [Fact]
        public void CollectionHelpersAddWalkAndFind()
        {
            var list = new List<int>();
            Assert.True(list.IsEmpty());
            list.AddRange(1, 2);
            list.AddRange(Enumerable.Range(3, 2));
            Assert.Equal(new[] { 1, 2, 3, 4 }, list);
            Assert.False(list.IsEmpty());

            var sum = 0;
            list.ForEach(x => sum += x);
            Assert.Equal(10, sum);

            var indexed = new List<string>();
            list.ForEach((x, i) => indexed.Add(i + ":" + x));
            Assert.Equal(new[] { "0:1", "1:2", "2:3", "3:4" }, indexed);

            var array = new[] { "a", "b" };
            Assert.Equal(1, array.IndexOf("b"));
            Assert.Equal(-1, array.IndexOf("c"));
        }

        [Fact]
        public void StringHelpersJoinAndWrap()
        {
            Assert.True(((string)null).IsNullOrEmpty());
            Assert.False("x".IsNullOrEmpty());

            Assert.Equal("[1;2]", new[] { 1, 2 }.MakeString(";", "[", "]"));
            // An empty sequence yields an empty string, without the prefix and suffix.
            Assert.Equal("", new int[0].MakeString(";", "[", "]"));

            var nl = Environment.NewLine;
            Assert.Equal("1" + nl + "2", new[] { 1, 2 }.MakeLines());
            // The separator goes before each line break and not after the last item.
            Assert.Equal("1," + nl + "2", new[] { 1, 2 }.MakeLines(","));
        }

        [Fact]
        public void TreeWalksVisitDepthFirstAndBreadthFirst()
        {
            var tree = new[]
            {
                new Node { Name = "a", Children = new[] { new Node { Name = "a1" }, new Node { Name = "a2" } } },
                new Node { Name = "b", Children = new[] { new Node { Name = "b1" } } }
            };

            // Depth-first finishes a node's children before its next sibling; breadth-first lists
            // every root before any child.
            Assert.Equal("a a1 a2 b b1", string.Join(" ", tree.RecurseDepthFirst(n => n.Children).Select(n => n.Name)));
            Assert.Equal("a b a1 a2 b1", string.Join(" ", tree.RecurseBreadthFirst(n => n.Children).Select(n => n.Name)));
        }

        [Fact]
        public void GetBitReadsFromTheLowestBit()
        {
            byte six = 6;
            // 6 is binary 110, so bits 1 and 2 are set and bits 0 and 3 are clear; index 0 is the
            // lowest bit.
            Assert.False(six.GetBit(0));
            Assert.True(six.GetBit(1));
            Assert.True(six.GetBit(2));
            Assert.False(six.GetBit(3));
        }
    }
}
