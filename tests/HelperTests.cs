/*
 * Checks DictionaryList, which keeps values in insertion order, each with its key, and enumerates
 * the values. Removals, assignments and Sort must move keys and values together.
 */
using System;
using NUnit.Framework;

namespace Solrator.Tests
{
    [TestFixture]
    public class HelperTests
    {
        [Test]
        public void DictionaryListKeepsInsertionOrderAndKeysInStep()
        {
            DictionaryList<string, int> list = new DictionaryList<string, int>();
            list.Add("b", 2);
            list.Add("a", 1);
            list.Add("c", 3);
            CollectionAssert.AreEqual(new[] { 2, 1, 3 }, list);
            Assert.AreEqual(1, list["a"]);

            Assert.IsTrue(list.RemoveByKey("a"));
            Assert.IsFalse(list.RemoveByKey("a"));
            Assert.IsTrue(list.Remove(3));
            CollectionAssert.AreEqual(new[] { "b" }, list.KeyList);
            CollectionAssert.AreEqual(new[] { 2 }, list.ValueList);
            // Adding a value without a key is refused with an exception.
            Assert.Throws<NotImplementedException>(() => list.Add(4));

            // Assignments by key or position, Sort and removal by key keep keys and values in step.
            list["c"] = 1;
            list["b"] = 5;
            list[1] = 4;
            Assert.AreEqual(4, list["c"]);
            list["d"] = 3;
            // Sort orders by value, 3, 4, 5, and the keys follow as d, c, b.
            list.Sort();
            CollectionAssert.AreEqual(new[] { "d", "c", "b" }, list.KeyList);
            CollectionAssert.AreEqual(new[] { 3, 4, 5 }, list.ValueList);
            // "e" has the value 4, the same as "c", yet removing by key takes only "e".
            list["e"] = 4;
            Assert.IsTrue(list.RemoveByKey("e"));
            CollectionAssert.AreEqual(new[] { "d", "c", "b" }, list.KeyList);
            CollectionAssert.AreEqual(new[] { 3, 4, 5 }, list.ValueList);
            Assert.AreEqual(3, list.Count);
        }
    }
}
