/*
 * Sample NUnit fixture that only checks Form1 can be created.
 */
using System;
using NUnit.Framework;

namespace WinApp {
	[TestFixture]
	public class FormTests {
		[Test]
		public void CreatesForm() {
			Assert.IsTrue(new Form1() != null);
		}
	}
}
