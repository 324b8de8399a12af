// Stand-in for UnityEngine.Assertions: a failed assertion throws AssertionException, as the engine does
// when its assertions raise exceptions.
using System;

namespace UnityEngine.Assertions
{
    public class AssertionException : Exception
    {
        public AssertionException(string message, string userMessage) : base(userMessage == null ? message : message + "\n" + userMessage) { }
    }

    public static class Assert
    {
        public static bool raiseExceptions = true;

        public static void IsTrue(bool condition, string message = null) { if (!condition) Fail("Value was False", message); }
        public static void IsFalse(bool condition, string message = null) { if (condition) Fail("Value was True", message); }
        public static void IsNotNull(object value, string message = null) { if (value == null || value is Object && (Object)value == null) Fail("Value was Null", message); }
        public static void AreEqual<T>(T expected, T actual, string message = null)
        {
            if (!Equals(expected, actual)) Fail("Values are not equal.\nExpected: " + expected + " == " + actual, message);
        }

        static void Fail(string what, string message)
        {
            if (raiseExceptions) throw new AssertionException("Assertion failure. " + what, message);
            Debug.LogError("Assertion failure. " + what + (message == null ? "" : "\n" + message));
        }
    }
}
