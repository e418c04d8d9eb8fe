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
            Assert.Throws<NotImplementedException>(() => list.Add(4));
        }
    }
}
