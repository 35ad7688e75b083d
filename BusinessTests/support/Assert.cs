namespace BusinessTests
{
    using NUnit.Framework;

    /// <summary>
    /// NUnit 2's string asserts, which the tests use, on top of NUnit 3's Assert.
    /// </summary>
    public class Assert : NUnit.Framework.Assert
    {
        public static void IsNullOrEmpty(string actual) { That(actual, Is.Null.Or.Empty); }
        public static void IsNotNullOrEmpty(string actual) { That(actual, Is.Not.Null.And.Not.Empty); }
    }
}
