/*
 * xUnit tests that drive the flattener through its interface, using small graphs with cycles, a
 * null list entry, a delegate field and private members declared on base types. They check that
 * each object is listed once and a null root gives an empty result. They also check that private
 * base fields and properties are reached, and that the extended and collector forms report the
 * parent and field. The last test seeds the field lookup and checks that only the listed fields
 * are walked and that the same dictionary is kept. xUnit creates a fresh class instance for each
 * test, so a lookup seeded in one test does not reach the others.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Velrato.Utils.Interfaces;
using Xunit;

namespace Utils.Tests
{
    public class ObjectHierarchyFlattenerServiceTests
    {
        #region Graph

        private class Node
        {
            public string Name;
            public int Size;
            public Node Next;
            public List<Node> Children;
            /// <summary>
            /// A delegate field; the first test subscribes a handler and still expects it to be
            /// missing from the result.
            /// </summary>
            public EventHandler Changed;
        }

        private class Holder
        {
            /// <summary>
            /// Declared on the base type and private, so DerivedHolder exposes this node only if
            /// the walk includes fields declared on base types.
            /// </summary>
            private Node held = new Node();

            public Node Held
            {
                get { return held; }
            }
        }

        private class DerivedHolder : Holder
        {
        }

        private class PropertyBase
        {
            /// <summary>
            /// Private and declared on the base, so the Type.GetProperties call on PropertyDerived
            /// alone would not return it.
            /// </summary>
            private int Hidden { get; set; }
        }

        private class PropertyDerived : PropertyBase
        {
            public int Own { get; set; }
        }

        #endregion

        private readonly IObjectHierarchyFlattenerService _Service = new ObjectHierarchyFlattenerService();

        [Fact]
        public void FlattenListsEachObjectOnce()
        {
            var a = new Node { Name = "a", Size = 1 };
            var b = new Node { Name = "b", Next = a };
            var c = new Node { Name = "c" };
            // Makes a and b point to each other. The list repeats b, holds a null and adds c, so
            // the expected a, b, c shows first-seen order, no duplicates, nulls skipped and no
            // strings or ints.
            a.Next = b;
            a.Children = new List<Node> { b, null, c };
            a.Changed += (sender, args) => { };

            Assert.Equal(new object[] { a, b, c }, _Service.Flatten(a));
            // A null root yields an empty result rather than an exception.
            Assert.Empty(_Service.Flatten(null));
        }

        [Fact]
        public void FlattenWalksPrivateFieldsOfBaseTypes()
        {
            var holder = new DerivedHolder();

            Assert.Contains(holder.Held, _Service.Flatten(holder));
        }

        [Fact]
        public void ExtendedFlattenHasParentAndField()
        {
            var b = new Node();
            var a = new Node { Next = b };

            var entries = _Service.ExtendedFlatten(a);

            Assert.Contains(entries, e => e.CurrentObject == b && e.ParentObject == a && e.ParentField.Name == "Next");
        }

        [Fact]
        public void FlattenWithCollectorWritesOutput()
        {
            var b = new Node();
            var a = new Node { Next = b, Children = new List<Node> { b } };
            var calls = new List<(object Parent, object Current, FieldInfo Field)>();
            delMetadataCollector collector = (object parent, object current, FieldInfo field, ref object output) =>
            {
                calls.Add((parent, current, field));
                // The output holds a boxed int, so each call unboxes it, adds one and reboxes it;
                // the count therefore ends equal to the number of calls.
                output = (int)output + 1;
            };
            // It must be boxed as an int, or the cast in the collector throws
            // InvalidCastException.
            object count = 0;

            var flattened = _Service.Flatten(a, collector, ref count);

            // b is reached both through Next and through Children, yet it is listed only once.
            Assert.Equal(new object[] { a, b }, flattened);
            Assert.Equal(calls.Count, count);
            // The root itself is reported with a null current and a null field.
            Assert.Contains((a, null, null), calls);
            Assert.Contains(calls, call => call.Parent == a && call.Current == b && call.Field.Name == "Next");
            // A list item is reported with the list as its parent and no field.
            Assert.Contains(calls, call => call.Parent == a.Children && call.Current == b && call.Field == null);
        }

        [Fact]
        public void GetAllPropertiesIncludesBaseTypes()
        {
            var names = _Service.GetAllProperties(typeof(PropertyDerived)).Select(p => p.Name);

            Assert.Contains("Own", names);
            Assert.Contains("Hidden", names);
        }

        [Fact]
        public void SeededFieldInfoLookupDecidesWalkedFields()
        {
            var b = new Node();
            var a = new Node { Next = b, Children = new List<Node> { new Node() } };
            var lookup = new Dictionary<Type, List<FieldInfo>> { [typeof(Node)] = new List<FieldInfo> { typeof(Node).GetField("Next") } };
            _Service.FieldInfoLookup = lookup;

            // With only Next in the lookup, the node inside Children is never reached.
            Assert.Equal(new object[] { a, b }, _Service.Flatten(a));
            object output = null;
            // A null collector is accepted and gives the same objects.
            Assert.Equal(new object[] { a, b }, _Service.Flatten(a, null, ref output));
            Assert.Same(lookup, _Service.FieldInfoLookup);
        }
    }
}
